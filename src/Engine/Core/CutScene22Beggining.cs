/*
 * Walk-in for this stage: on a fresh start the hero is shifted 370 to the left and held RIGHT from
 * 3000 to 6200. From any checkpoint above 0 it is skipped. "Wall2" is triggered on both paths, and
 * the end sets no pose.
 */
using MelneTia.Core;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using MelneTia.Scenes;

namespace MelneTia.Engine.Core
{
    class CutScene22Beggining : Cutscene
    {
        public CutScene22Beggining(Rectangle area, string name) : base(area, name)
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
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 3000, 6200));

        }
        public override void OnCutsceneEnd()
        {
            Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
        }
    }
}
