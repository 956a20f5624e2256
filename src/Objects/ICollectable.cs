/*
 * Contract for objects that are picked up through a single Collect call.
 */
namespace MelneTia.Objects
{
    interface ICollectable
    {
        void Collect();
    }
}
