/*
 * With a checkpoint above 0, ends at once and triggers "Wall2". Otherwise it moves the hero 370
 * units left, stops him, and holds RIGHT from 6800 to 10000 ms. At the end it sets the victory
 * state and triggers "Wall2".
 */
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Objects.NPCs;
using MelneTia.Objects.GameObjects;

namespace MelneTia.Engine.Core
{
    class CutScene12Beggining : Cutscene
    {
        public CutScene12Beggining(Rectangle area, string name) : base(area, name)
        {
            if (Scenes.Sandbox.Self.checkPoint > 0)
            {
                cutSceneEnded = true;
                //SAVE POINT GAMBIARREIRO
                Scenes.Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
            }
            else
            {
                hero.ApplyGravity = true;
                hero.Position.X -= 370;
                hero.Velocity = Vector2.Zero;
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 6800, 10000));
            }
        }

        public override void OnCutsceneEnd()
        {
            hero.ChangeState("victory", true);

            Scenes.Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
        }
    }
}
