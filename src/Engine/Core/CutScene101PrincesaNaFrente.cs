/*
 * Plays a scripted scene in which the hero walks right while the princess named "PrincesaNaFrente"
 * paces in front of him, and she then leaves with a jump; the scene is skipped when the saved
 * checkpoint is above 2. The constructor measures how far the base music channel is from the end
 * of the current harmony. It may restart the melody at that point, then shifts every timing field
 * by the same amount. It then fills commandList with simulated key presses and eventList with
 * timed actions, steering the princess through the three stick helpers. OnCutsceneEnd clears the
 * camera overrides, triggers Wall2 and flags the princess with kill.
 */
using System;
using MelneTia.Core;
using MelneTia.Engine.Music;
using MelneTia.Objects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core
{
    internal class CutScene101PrincesaNaFrente : Cutscene
    {
        private readonly Princesa _princesa;

        /// <summary>
        /// Start times of each beat before the music delay is added in the constructor; the sums
        /// are folded in at initialization, so HeroiApatico starts at 4350 and PrincesaSeDesculpa
        /// at 8827.
        /// </summary>
        private int HeroiCaminhaTriste = 200 + 0;
        private int HeroiApatico = 3950 + 400;
        private int PrincesaSeDesculpa = 7477 + 1350;
        private int PrincesaDireitaDepoisEsquerda = 12121 + 1350;
        private int HeroiCaminhaUmPoucoPraDireita = 16204 + 1350;
        private int HeroiPiscadinha = 16654 + 5300;
        private int PrincesaVaiEmbora = 24054;
        private int FimDaCutscene = 26282;

        public CutScene101PrincesaNaFrente(Rectangle area, string name)
            : base(area, name)
        {
            // The princess is looked up and turned left before the checkpoint test, so she is set
            // up even when the scene is skipped.
            _princesa = Sandbox.Self.GetObjectByName<Princesa>("PrincesaNaFrente");
            _princesa.TurnLeft();

            // Past checkpoint 2 the scene is marked ended and Wall2 is triggered here, as
            // OnCutsceneEnd would, and no command or event is scheduled.
            if (Sandbox.Self.checkPoint > 2)
            {
                cutSceneEnded = true;
                Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
                return;
            }

            
            uint currentPosition = 0;
            
            // The position is read in milliseconds, and the remainder is the harmony duration
            // minus the time since its entry_time: duration 8000, position 10500 and entry 4000
            // give 8000 - 6500 = 1500.
            MusicManager.Self.musicBaseChannel.getPosition(out currentPosition, FMOD.TIMEUNIT.MS);
            int restingTimeForNextLoop = (int)(MusicManager.Self.currentHarmony.duration - (currentPosition - MusicManager.Self.currentHarmony.entry_time));

            // A negative remainder is made positive, so -300 becomes a delay of 300.
            restingTimeForNextLoop = Math.Abs(restingTimeForNextLoop);

            // When the remainder is under verificationOffset, the melody is stopped, the next
            // event is started, and its melody channel is set to that remainder in milliseconds.
            if (restingTimeForNextLoop < MusicManager.Self.verificationOffset)
            {
                MusicManager.Self.currentEvent.melodyChannel.stop();
                MusicManager.Self.TryPlayNextEvent();
                MusicManager.Self.currentEvent.melodyChannel.setPosition((uint) restingTimeForNextLoop, FMOD.TIMEUNIT.MS);
            }

            // Every beat moves later by the same delay, which keeps the gaps between them; with a
            // delay of 1500, HeroiApatico goes from 4350 to 5850.
            HeroiCaminhaTriste += restingTimeForNextLoop;
            HeroiApatico += restingTimeForNextLoop;
            PrincesaSeDesculpa += restingTimeForNextLoop;
            PrincesaDireitaDepoisEsquerda += restingTimeForNextLoop;
            HeroiCaminhaUmPoucoPraDireita += restingTimeForNextLoop;
            HeroiPiscadinha += restingTimeForNextLoop;
            PrincesaVaiEmbora += restingTimeForNextLoop;
            FimDaCutscene += restingTimeForNextLoop;

            
            System.Collections.Generic.List<CustomMarker> markers = Sandbox.Self.GetObjects<CustomMarker>();

            hero.ApplyGravity = true;
            hero.animation.flippedHorizontally = false;
            Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;

            // The first RIGHT press starts at the delay itself and ends 200 later, exactly where
            // the shifted HeroiCaminhaTriste begins.
            this.commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, restingTimeForNextLoop, restingTimeForNextLoop + 200));

            // Given a start and an end time, this walk at 1.2 covers the 900 after
            // HeroiCaminhaTriste; the stop to idle comes 50 after that window closes.
            this.eventList.Add(new CutsceneEvent(() =>
            {
                hero.ChangeState("andando_cabisbaixo_direita", false);
                hero.animation.flip = SpriteEffects.None;
                hero.Velocity.X = 1.2f;
            }, HeroiCaminhaTriste, HeroiCaminhaTriste + 900));

            this.eventList.Add(new CutsceneEvent(() =>
            {
                hero.ChangeState("idle", false);
                hero.Velocity.X = 0;
            }, HeroiCaminhaTriste + 950));

            this.AddEvent(() =>
            {
                hero.ChangeState("cutscene-apatico", false);
                hero.Velocity.X = 0;
            }, HeroiApatico);

            // The hero flips 1150 after turning apathetic and flips back 1744 later; with the 5850
            // example these land at 7000 and 8744.
            this.AddEvent(() =>
            {
                hero.ChangeState("idle", false);
                hero.animation.flippedHorizontally = true;
            }, HeroiApatico + 1150);

            this.AddEvent(() =>
            {
                hero.animation.flippedHorizontally = false;
            }, HeroiApatico + 1150 + 1744);


            // Three actions share PrincesaSeDesculpa: she faces left, switches to slow speed and
            // gets her stick pushed left; StopPrincess zeroes the stick 1000 later.
            this.AddEvent(() =>
            {
                _princesa.TurnLeft();
            }, PrincesaSeDesculpa);

            this.AddEvent(() =>
            {
                _princesa.SpeedMode = Princesa.PrincesaSpeeds.SLOW;
            }, PrincesaSeDesculpa);

            this.AddEvent(this.MovePrincessToLeft, PrincesaSeDesculpa);

            this.AddEvent(this.StopPrincess, PrincesaSeDesculpa + 1000);

            // She walks right at normal speed for 300, and 10 after stopping turns left again.
            this.AddEvent(() =>
            {
                _princesa.TurnRight();
            }, PrincesaDireitaDepoisEsquerda);

            this.AddEvent(() =>
            {
                _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL;
            }, PrincesaDireitaDepoisEsquerda);

            this.AddEvent(this.MovePrincessToRight, PrincesaDireitaDepoisEsquerda);

            this.AddEvent(this.StopPrincess, PrincesaDireitaDepoisEsquerda + 300);

            this.AddEvent(() =>
            {
                _princesa.TurnLeft();
            }, PrincesaDireitaDepoisEsquerda + 310);

            // A RIGHT press 300 long; the blink pose is scheduled 1700 after it ends and the
            // victory pose 4900 after it ends.
            this.commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, HeroiCaminhaUmPoucoPraDireita, HeroiCaminhaUmPoucoPraDireita + 300));

            this.AddEvent(() =>
            {
                hero.ChangeState("idle_piscada", false);
                hero.Velocity.X = 0;
            }, HeroiCaminhaUmPoucoPraDireita + 300 + 1700);

            this.AddEvent(() =>
            {
                hero.ChangeState("victory", false);
                hero.Velocity.X = 0;
            }, HeroiCaminhaUmPoucoPraDireita + 300 + 4900);

            // The exit starts here: she faces right, switches to fast speed and gets the stick
            // pushed right, then 100 later comes a -7 jump together with the upward camera
            // override.
            this.AddEvent(() =>
            {
                _princesa.TurnRight();
            }, PrincesaVaiEmbora);

            this.AddEvent(() =>
            {
                _princesa.SpeedMode = Princesa.PrincesaSpeeds.FAST;
            }, PrincesaVaiEmbora);

            this.AddEvent(this.MovePrincessToRight, PrincesaVaiEmbora);

            this.AddEvent(() => { _princesa.Jump(-7f); }, PrincesaVaiEmbora + 100);

            this.AddEvent(() =>
            {
                Sandbox.Self.cameraManager.overrideVerticalState = CameraManager.VerticalState.UPWARDS;
            }, PrincesaVaiEmbora + 100);

            // Across the whole exit window PrincesaWallJump is attached; it jumps again only while
            // she hangs with TimeOnHang of at least 20.
            this.AddEvent(this.PrincesaWallJump, PrincesaVaiEmbora, FimDaCutscene);

            // Gravity on the princess is switched off for the last 1000 before FimDaCutscene.
            this.AddEvent(() =>
            {
                _princesa.ApplyGravity = false;
            }, FimDaCutscene - 1000, FimDaCutscene);

            // An empty action at FimDaCutscene, the latest time scheduled in this scene.
            this.AddEvent(() =>
            {
            }, FimDaCutscene);
        }

        /// <summary>
        /// Jumps with -5 only from the Hang state once TimeOnHang reaches 20; in every other case
        /// it does nothing.
        /// </summary>
        private void PrincesaWallJump()
        {
            if (this._princesa.CurrentState == Princesa.PrincesaStates.Hang && this._princesa.TimeOnHang >= 20)
                this._princesa.Jump(-5.0f);
        }

        /// <summary>
        /// These helpers steer the princess by setting her virtual stick X to -1, 1 or 0 rather
        /// than moving her directly.
        /// </summary>
        private void MovePrincessToLeft() { this._princesa.VirtualHorizontalAnalogicStickX = -1; }
        private void MovePrincessToRight() { this._princesa.VirtualHorizontalAnalogicStickX = 1; }
        private void StopPrincess() { this._princesa.VirtualHorizontalAnalogicStickX = 0; }

        /// <summary>
        /// Restores the hero's gravity and idle state, triggers Wall2, sets the camera back to
        /// FORWARD and clears both overrides set during the scene. It then flags the princess with
        /// kill when she is not null.
        /// </summary>
        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            hero.ChangeState("idle", true);
            Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
            Sandbox.Self.cameraManager.horizontalState = CameraManager.HorizontalState.FORWARD;
            Sandbox.Self.cameraManager.overrideVerticalState = null;
            Sandbox.Self.cameraManager.overrideHorizontalState = null;

            if (this._princesa != null)
                _princesa.kill = true;
        }
    }
}
