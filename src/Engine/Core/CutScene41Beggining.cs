/*
 * Opening walk-in on a fresh start: the hero is moved 370 units left with zero velocity and holds
 * RIGHT from 600 to 3450 ms, then switches to idle_piscada and Wall2 is triggered. When a
 * checkpoint has been reached, the cutscene ends at once and Wall2 is triggered directly.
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
    class CutScene41Beggining : Cutscene
    {
        public CutScene41Beggining(Rectangle area, string name) : base(area, name)
        {
            if (Sandbox.Self.checkPoint > 0)
            {
                cutSceneEnded = true;
                Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
                return;
            }

            hero.ApplyGravity = true;

            hero.Position.X -= 370;
            hero.Velocity = Vector2.Zero;
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 600, 3450));
        }

        public override void OnCutsceneEnd()
        {
            hero.ChangeState("idle_piscada", false);
            Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
        }
    }
}
