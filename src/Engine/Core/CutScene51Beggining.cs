/*
 * Opening on a fresh start: gravity is turned off and the hero is shifted 150 units left with zero
 * velocity. Then comes a DASH at 4000 ms, an ATTACK at 4300 and idle_piscada at 5000.
 * OnCutsceneEnd restores gravity and triggers Wall2. When reached through a checkpoint, the
 * cutscene ends at once and Wall2 is triggered directly.
 */
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core
{
    class CutScene51Beggining : Cutscene
    {
        public CutScene51Beggining(Rectangle area, string name) : base(area, name)
        {
            if (Sandbox.Self.checkPoint > 0)
            {
                cutSceneEnded = true;
                Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
                return;
            }

            hero.ApplyGravity = false;

            hero.Position.X -= 150;
            hero.Velocity = Vector2.Zero;

            commandList.Add(new CutsceneCommand(KeyAction.Command.DASH, 4000));
            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 4300));
            eventList.Add(new CutsceneEvent(() => { hero.ChangeState("idle_piscada", false); }, 5000));
            // An empty action at 6000 ms, the latest entry in the schedule.
            eventList.Add(new CutsceneEvent(() => {  }, (int)6000));
        }

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
        }
    }
}
