/*
 * Contract for objects that provide a Penumbra shadow hull and refresh it.
 */
using Penumbra;

namespace MelneTia.Engine.Core.Objects
{
    interface IShadowCaster
    {
        Hull GetShadowHull();
        void UpdateShadowCaster();
    }
}
