/*
 * Sends the hero up the stairs: at time 0 the hero switches to the "stairs_move" state, and UP is
 * held from 0 to 4000.
 */
using MelneTia.Core;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using MelneTia.Scenes;

namespace MelneTia.Engine.Core
{
    class Cutscene13End : Cutscene
    {
        public Cutscene13End(Rectangle area, string name) : base(area, name)
        {
            AddEvent(() =>
            {
                hero.ChangeState("stairs_move", false);
            }, 0);
            
            commandList.Add(new CutsceneCommand(KeyAction.Command.UP, 0, 4000));
        }
    }
}
