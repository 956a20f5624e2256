/*
 * Plays a short hero-only cutscene whose timeline is shifted to line up with the music. The
 * constructor either marks the scene as already ended, or reads the FMOD base channel position and
 * derives a millisecond offset from it. When the offset is small it restarts the melody on the
 * next music event at that offset. It then adds the offset to every stage time and queues the
 * timed hero commands and state changes. OnCutsceneEnd turns the hero's gravity back on.
 */
using MelneTia.Core;
using MelneTia.Engine.Music;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using Command = MelneTia.Core.KeyAction.Command;

namespace MelneTia.Engine.Core
{
    class CutScene102Barreira : Cutscene
    {
        int HeroiOlhaBarreira;
        int HeroiViraEAnda = 6000;
        int HeroiProcura = 8900;

        private AztecRollingRock _roadoRollar;

        public CutScene102Barreira(Rectangle area, string name) : base(area, name)
        {
            // Past checkpoint 1, or with either minecart switch set, the scene ends at once and
            // nothing is queued.
            if (Sandbox.Self.checkPoint > 1 || SwitchManager.local.GetSwitchValue("OnMinecart") || SwitchManager.local.GetSwitchValue("MinecartBlockageDown")) 
            {
                cutSceneEnded = true;
                return;
            }

            uint music_pos = 0;
            MusicManager.Self.musicBaseChannel.getPosition(out music_pos, FMOD.TIMEUNIT.MS);

            // Time left in the current harmony: duration minus time played since its entry. With
            // duration 4000, entry 1000 and position 3500, this is 4000 - 2500 = 1500, then 1600
            // after Abs and the 100 margin.
            int timeForReleaseChannel = (int)(MusicManager.Self.currentHarmony.duration - (music_pos - MusicManager.Self.currentHarmony.entry_time));
            timeForReleaseChannel = Math.Abs(timeForReleaseChannel) + 100;

            if (timeForReleaseChannel < MusicManager.Self.verificationOffset)
            {
                MusicManager.Self.currentEvent.melodyChannel.stop();
                MusicManager.Self.TryPlayNextEvent();
                MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)timeForReleaseChannel, FMOD.TIMEUNIT.MS);
            }

            // HeroiOlhaBarreira starts at 0, so the first beat lands exactly on the offset, and
            // the later stages keep their 6000 and 8900 ms spacing.
            HeroiOlhaBarreira += timeForReleaseChannel;
            HeroiViraEAnda += timeForReleaseChannel;
            HeroiProcura += timeForReleaseChannel;


            commandList.Add(new CutsceneCommand(Command.RIGHT, 0, 400));

            AddEvent(() => {
                hero.ChangeState("assustado2");
                hero.Velocity = Vector2.Zero;
            }, HeroiOlhaBarreira);

            AddEvent(() => 
            {
                hero.ChangeState("cutscene-apatico");
                hero.Velocity = Vector2.Zero;
            }, HeroiOlhaBarreira + 1000);

            AddEvent(() => {
                hero.ChangeState("idle");
                hero.animation.flip = SpriteEffects.FlipHorizontally;
                hero.Velocity = Vector2.Zero;
            }, HeroiViraEAnda);

            commandList.Add(new CutsceneCommand(Command.LEFT, HeroiViraEAnda, HeroiViraEAnda + 300));

            AddEvent(() => {
                hero.animation.flip = SpriteEffects.None;
                hero.Velocity = Vector2.Zero;
            }, HeroiProcura);

            AddEvent(() => {
                hero.animation.flip = SpriteEffects.FlipHorizontally;
                hero.Velocity = Vector2.Zero;
            }, HeroiProcura + 850);

            commandList.Add(new CutsceneCommand(Command.LEFT, HeroiProcura+1200, HeroiProcura + 1200 + 1000));
        }

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
        }
    }
}
