/*
 * On a fresh start the hero is moved 370 to the left and held RIGHT from 5000 to 8200, so it walks
 * back in, then ends in the victory pose. From a checkpoint above 0 the cutscene is marked ended
 * immediately. Both paths trigger "Wall2".
 */
using MelneTia.Core;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using MelneTia.Scenes;

namespace MelneTia.Engine.Core
{
    class CutScene21Beggining : Cutscene
    {
        public CutScene21Beggining(Rectangle area, string name) : base(area, name)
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
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 5000, 8200));
        }

        public override void OnCutsceneEnd()
        {
            hero.ChangeState("victory", true);
            Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
        }
    }
}
