/*
 * Contract for objects that react when a sword hits them.
 */
namespace MelneTia.Objects
{
    interface ISwordable
    {
        void HitBySword();
    }
}
