/*
 * Spawns a KillTrigger with the same area and settings, then flags itself killed so only that
 * trigger remains.
 */
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.Events
{
    class KillArea : EventTrigger
    {
        public KillArea(Rectangle area, string condition, bool ignoreHero, bool instaKill)
            : base(area, false)
        {
            Scenes.Sandbox.Self.AddObject(new KillTrigger(area, condition, ignoreHero, instaKill));
            kill = true;
        }
    }
}
