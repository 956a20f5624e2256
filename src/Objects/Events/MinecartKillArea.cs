/*
 * Spawns a MinecartKillTrigger with the same area, conditions, hero flag and spawn-point name,
 * then flags itself killed.
 */
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.Events
{
    class MinecartKillArea : EventTrigger
    {
        public MinecartKillArea(Rectangle area, string condition, bool ignoreHero, string spawnPointName)
            : base (area, false)
        {
            Scenes.Sandbox.Self.AddObject(new MinecartKillTrigger(area, condition, ignoreHero, spawnPointName));
            kill = true;
        }
    }
}
