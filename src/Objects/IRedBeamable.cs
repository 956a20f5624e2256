/*
 * Contract for objects that react when a red beam touches them.
 */
namespace MelneTia.Objects
{
    interface IRedBeamable
    {
        void RedBeamTouch();
    }
}
