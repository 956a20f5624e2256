/*
 * Opening scene for this area: unless a checkpoint is set, it moves the hero 370 units left, stops
 * him and has him walk right. Wall2 is triggered either way, at once when skipped and at the end
 * otherwise.
 */
using Microsoft.Xna.Framework;
using MelneTia.Core;
using static MelneTia.Core.KeyAction;
using MelneTia.Scenes;
using MelneTia.Objects;

namespace MelneTia.Engine.Core
{
    class CutScene72Beggining:Cutscene
    {
        public CutScene72Beggining(Rectangle area, string name) : base(area, name)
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
            commandList.Add(new CutsceneCommand(Command.RIGHT, 5000, 8200));
        }
        public override void OnCutsceneEnd()
        {
            Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
        }
    }
}
