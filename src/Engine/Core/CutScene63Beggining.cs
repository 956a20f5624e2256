/*
 * Opening of the cold level, skipped when resuming from a checkpoint. The hero is set back 370
 * units and walks right in the walk_com_frio state from 5.5 s to 9.3 s. He then stands in
 * idle_com_frio_cut until 13 s and plays negando_frio until 13.3 s. At the end he returns to idle
 * and the InvisibleWall Wall2 is triggered.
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
    class CutScene63Beggining : Cutscene
    {
        public CutScene63Beggining(Rectangle area, string name)
            : base(area, name)
        {
            // Skipping from a checkpoint still triggers Wall2, so the level matches its state
            // after OnCutsceneEnd.
            if (Sandbox.Self.checkPoint > 0)
            {
                cutSceneEnded = true;
                Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
                return;
            }
            hero.ApplyGravity = true;
            hero.Position.X -= 370;
            hero.Velocity = Vector2.Zero;
            eventList.Add(new CutsceneEvent(AndarComFrio, 5500, 9300));
            // This window overlaps the walking one between 9250 and 9300 ms.
            eventList.Add(new CutsceneEvent(ParadoComFrio, 9250, 13000));
            eventList.Add(new CutsceneEvent(NegandoFrio, 13000, 13300));
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        private void AndarComFrio()
        {
            // Each call queues an immediate RIGHT command and sets the walk_com_frio state.
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
            hero.ChangeState("walk_com_frio", false);
        }
        private void ParadoComFrio()
        {
            hero.ChangeState("idle_com_frio_cut", false);
            // Zeroing the horizontal velocity stops any leftover walking momentum.
            hero.Velocity.X = 0;
        }

        private void NegandoFrio()
        {
            hero.ChangeState("negando_frio", false);
            hero.Velocity.X = 0;
        }

        public override void OnCutsceneEnd()
        {
            hero.ChangeState("idle", false);
            Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
        }
    }

}
