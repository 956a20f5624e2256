/*
 * Opening cutscene that moves the hero back 200 units and walks him right from 1.5 s to 3.5 s. It
 * triggers the InvisibleWall Wall2 when it ends.
 */
using MelneTia.Core;
using MelneTia.Engine.Music;
using MelneTia.Objects;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using static MelneTia.Save;

namespace MelneTia.Engine.Core
{
    class CutScene53Beggining : Cutscene
    {
        public CutScene53Beggining(Rectangle area, string name)
            : base(area, name)
        {
            // Resuming from a checkpoint skips the walk but still triggers Wall2, leaving the
            // level as it would be after OnCutsceneEnd.
            if (Sandbox.Self.checkPoint > 0)
            {
                cutSceneEnded = true;
                Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
                return;
            }
            hero.ApplyGravity = true;
            hero.Position.X -= 200;
            hero.Velocity = Vector2.Zero;
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 1500, 3500));
        }

        public override void OnCutsceneEnd()
        {
            Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
        }
    }
}
