/*
 * Opens the stage with a walk-in: on a fresh start the hero is moved 370 to the left, held RIGHT
 * from 5000 to 8200 and ends in the victory pose. From any checkpoint above 0 the cutscene is
 * marked ended at once. Both paths trigger "Wall2".
 */
using MelneTia.Core;
using MelneTia.Objects;
using Microsoft.Xna.Framework;

namespace MelneTia.Engine.Core
{
    class CutScene13Beggining : Cutscene
    {
        public CutScene13Beggining(Rectangle area, string name) : base(area, name)
        {
            if(Scenes.Sandbox.Self.checkPoint > 0)
            {
                cutSceneEnded = true;
                Scenes.Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
                return;
            }
            hero.ApplyGravity = true;
            hero.Position.X -= 370;
            hero.Velocity = Vector2.Zero;
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 5000, 8200));

        }

        public override void OnCutsceneEnd()
        {
            hero.ChangeState("victory", true);
            Scenes.Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
        }
    }
}
