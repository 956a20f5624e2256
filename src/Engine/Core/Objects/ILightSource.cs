/*
 * Contract for objects that provide a Penumbra light and refresh it.
 */
using Penumbra;

namespace MelneTia.Engine.Core.Objects
{
    interface ILightSource
    {
        Light GetLight();
        void UpdateLight();
    }
}
