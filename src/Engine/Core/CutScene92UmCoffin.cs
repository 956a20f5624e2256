/*
 * Scripts the coffin boss intro as a list of timed events. The hero walks right and then freezes
 * in a scared pose while camera areas are triggered and the boss wakes up. The fight is switched
 * on when the cutscene ends. Every event time is shifted by offset, which comes from the music
 * position so the script lines up with the current harmony; checkpoint 1 seeks the music to a
 * fixed point instead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Core;
using MelneTia.Objects;
using MelneTia.Scenes;
using MelneTia.Engine.Music;
using MelneTia.Objects.Events;
using MelneTia.Core;
using static MelneTia.Core.Animation;

namespace MelneTia.Engine.Core
{
    internal class CutScene92UmCoffin : Cutscene
    {
        /// <summary>
        /// Milliseconds added to every event time. It stays 0 on checkpoint 1, where the music is
        /// moved rather than waited for.
        /// </summary>
        int offset;
        CoffinZeBoss CoffinZe;
        public CutScene92UmCoffin(Rectangle area, string name) : base(area, name)
        {
            if (Sandbox.Self.checkPoint == 1)
            {
                MusicManager.Self.musicBaseChannel.setPosition(135850, FMOD.TIMEUNIT.MS);
            }
            else
            {
                uint currentMusicPosition = 0;
                MusicManager.Self.musicBaseChannel.getPosition(out currentMusicPosition, FMOD.TIMEUNIT.MS);
                // Time left in the current harmony. For example, duration 4000, entry_time 1000
                // and position 2500 give 4000 - 1500 = 2500, so the script starts when the harmony
                // ends.
                offset = (int)MusicManager.Self.currentHarmony.duration - (int)(currentMusicPosition - MusicManager.Self.currentHarmony.entry_time);
            }
            CoffinZe = Sandbox.Self.GetObjectByName<CoffinZeBoss>("CoffinZeBoss");

            // A window from offset to 1300 + offset. On each call moveHero queues a RIGHT command
            // until the hero's X reaches 2832.
            AddEvent(moveHero, offset, 1300 + offset);

            AddEvent(() =>
            {
                hero.ChangeState("assustado2", false);
                hero.Velocity.X = 0;
            }, 3400 + offset);

            AddEvent(assustaHeroi, 3400 + offset, 13000 + offset);

            AddEvent(AcordaCoffinZe, 10000 + offset); 

            // Triggers CameraCut and CameraBossCut when the hero freezes. UnlockCamera2 later
            // triggers CameraBossCut again, together with CameraBoss.
            AddEvent(UnlockCamera, 3400 + offset);

            AddEvent(UnlockCamera2, 13000 + offset);

        }

        void UnlockCamera()
        {
            Sandbox.Self.GetObjectByName<CameraArea>("CameraCut").Trigger();
            Sandbox.Self.GetObjectByName<CameraArea>("CameraBossCut").Trigger();


        }
        void UnlockCamera2()
        {
            Sandbox.Self.GetObjectByName<CameraArea>("CameraBossCut").Trigger();
            Sandbox.Self.GetObjectByName<CameraArea>("CameraBoss").Trigger();


        }

        void assustaHeroi()
        {
            // Between 3400 and 13000 after offset, each call caps timeCounter at 40, so the scared
            // animation never counts past that value.
            if (hero.animation.timeCounter > 40)
            {
                hero.animation.timeCounter = 40;
            }
        }
        void AcordaCoffinZe()
        {
            CoffinZe.ChangeState("introducao", true);

        }
        void moveHero()
        {
            if (hero.Position.X < 2832)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
            }

        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            hero.ChangeState("idle", true);
            // The boss only begins fighting here, after the script is over. WallBoss is triggered
            // at the same moment.
            CoffinZe.fightStarted = true;
            Sandbox.Self.GetObjectByName<InvisibleWall>("WallBoss").Trigger();
        }
    }
}
