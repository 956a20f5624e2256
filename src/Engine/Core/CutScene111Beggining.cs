/*
 * Plays the opening walk-in unless a checkpoint was reached. The hero is pulled 490 units left and
 * holds RIGHT from 600 to 5080 ms, then switches to idle_piscada and Wall2 is triggered. With
 * checkPoint above 0 the cutscene is marked ended at once and Wall2 is triggered directly, so
 * Wall2 is triggered on both paths.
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
    class CutScene111Beggining : Cutscene
    {
        public CutScene111Beggining(Rectangle area, string name) : base(area, name)
        {
            if (Sandbox.Self.checkPoint > 0)
            {
                cutSceneEnded = true;
                Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
                return;
            }

            hero.ApplyGravity = true;

            hero.Position.X -= 490;
            hero.Velocity = Vector2.Zero;
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 600, 5080));
        }

        public override void OnCutsceneEnd()
        {
            hero.ChangeState("idle_piscada", false);
            Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
        }
    }
}
