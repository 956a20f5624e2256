/*
 * Constructing one adds an IceBlockKillTrigger with the same arguments to the sandbox scene, then
 * sets the inherited kill flag.
 */
namespace MelneTia.Objects.Events;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;

class IceBlockKillArea : EventTrigger
{
    public IceBlockKillArea(Rectangle area, string condition, bool ignoreHero, string spawnPointName) : base (area)
    {
        Sandbox.Self.AddObject(new IceBlockKillTrigger(area, condition, ignoreHero, spawnPointName));
        kill = true;
    }


}
