/*
 * Plays a scripted scene with the princess named "PrincesaDoTronco". The hero is nudged right and
 * she turns back and forth. He then walks a little left looking downcast, while she walks over,
 * looks worried, hops and finally runs off to the right. The scene is skipped above checkpoint 3.
 * Its beat fields are offset by the time left in the current music harmony, and key commands and
 * timed events are then scheduled against them. OnCutsceneEnd resets the camera, triggers Wall2
 * and flags the princess with kill.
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
    internal class CutScene101PrincesaNoTonco : Cutscene
    {
        private readonly Princesa _princesa;

        /// <summary>
        /// Base start times; the last four are built from PrincesaSeVira plus a gap, and their
        /// trailing comments give the totals.
        /// </summary>
        private int PrincesaDeCostas = 3000;
        private int PrincesaOlhaProHeroi = 4400;
        private int HeroiLentamenteParaEsquerda = 8827;
        private int HeroiDireitaApatico = 13227;
        private int PrincesaPareceComigo = 17554;
        private int PrincesaSeVira = 21604;
        private int PrincesaHeroica = 21604 + 4678; // 26282
        private int PrincesaSeViraPraIrEmbora = 21604 + 6878; // 28482
        private int PrincesaVaiEmbora = 21604 + 9178; // 30782
        private int FimDaCutscene = 21604 + 11978; // 33582

        public CutScene101PrincesaNoTonco(Rectangle area, string name)
            : base(area, name)
        {
            _princesa = Sandbox.Self.GetObjectByName<Princesa>("PrincesaDoTronco");
            _princesa.TurnRight();

            // The scene is skipped beyond checkpoint 3: it is marked ended, the wall is triggered,
            // and nothing is scheduled.
            if (Sandbox.Self.checkPoint > 3)
            {
                cutSceneEnded = true;
                Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
                return;
            }

            uint currentPosition = 0;

            MusicManager.Self.musicBaseChannel.getPosition(out currentPosition, FMOD.TIMEUNIT.MS);
            // This is the same remainder as in the other scenes, harmony duration minus time
            // elapsed since entry_time, and it is made positive below.
            int restingTimeForNextLoop = (int)(MusicManager.Self.currentHarmony.duration - (currentPosition - MusicManager.Self.currentHarmony.entry_time));

            restingTimeForNextLoop = Math.Abs(restingTimeForNextLoop);

            // Near the loop point the next event's melody is started at the remainder position.
            if (restingTimeForNextLoop < MusicManager.Self.verificationOffset)
            {
                MusicManager.Self.currentEvent.melodyChannel.stop();
                MusicManager.Self.TryPlayNextEvent();
                MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)restingTimeForNextLoop, FMOD.TIMEUNIT.MS);
            }

            // Shifting all ten fields by one delay keeps their spacing, so PrincesaSeVira at 21604
            // and PrincesaHeroica at 26282 stay 4678 apart.
            PrincesaDeCostas += restingTimeForNextLoop;
            PrincesaOlhaProHeroi += restingTimeForNextLoop;
            HeroiLentamenteParaEsquerda += restingTimeForNextLoop;
            HeroiDireitaApatico += restingTimeForNextLoop;
            PrincesaPareceComigo += restingTimeForNextLoop;
            PrincesaSeVira += restingTimeForNextLoop;
            PrincesaHeroica += restingTimeForNextLoop;
            PrincesaSeViraPraIrEmbora += restingTimeForNextLoop;
            PrincesaVaiEmbora += restingTimeForNextLoop;
            FimDaCutscene += restingTimeForNextLoop;

            hero.ApplyGravity = true;
            hero.animation.flippedHorizontally = false;
            Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;

            // This opening RIGHT press is not shifted and runs from 0 to 300 whatever the delay,
            // while her glances left at 200 and right at 1800 both get the delay added.
            this.commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0, 300));

            this.AddEvent(() =>
            {
                _princesa.TurnLeft();
            }, 200 + restingTimeForNextLoop);

            this.AddEvent(() =>
            {
                _princesa.TurnRight();
            }, 1800 + restingTimeForNextLoop);

            // Two more short RIGHT presses follow, at PrincesaDeCostas and at
            // PrincesaOlhaProHeroi, each 400 long.
            this.commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, PrincesaDeCostas, PrincesaDeCostas + 400));

            // Her TurnRight at PrincesaOlhaProHeroi is added further below, and this TurnLeft
            // follows it 200 later.
            this.AddEvent(() =>
            {
                _princesa.TurnLeft();
            }, PrincesaOlhaProHeroi + 200);

            this.commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, PrincesaOlhaProHeroi, PrincesaOlhaProHeroi + 400));

            this.AddEvent(() =>
            {
                _princesa.ChangeState(Princesa.PrincesaStates.Idle);
            }, HeroiLentamenteParaEsquerda);


            // For the 500 after HeroiLentamenteParaEsquerda the hero moves at -1.2 with
            // flippedHorizontally set; 50 after that window he takes the apathetic pose and stops.
            this.eventList.Add(new CutsceneEvent(() =>
            {
                hero.ChangeState("andando_cabisbaixo_cutscene", false);
                hero.animation.flippedHorizontally = true;
                hero.animation.flip = SpriteEffects.None;
                hero.Velocity.X = -1.2f;
            }, HeroiLentamenteParaEsquerda, HeroiLentamenteParaEsquerda + 500));

            this.AddEvent(() =>
            {
                hero.ChangeState("cutscene-apatico", false);
                hero.Velocity.X = 0;
            }, HeroiLentamenteParaEsquerda + 550);

            // At HeroiDireitaApatico he unflips to face right while staying apathetic, and returns
            // to idle 2800 later.
            this.AddEvent(() =>
            {
                hero.animation.flippedHorizontally = false;
            }, HeroiDireitaApatico);

            this.AddEvent(() =>
            {
                hero.ChangeState("cutscene-apatico", false);
                hero.Velocity.X = 0;
            }, HeroiDireitaApatico);

            this.AddEvent(() =>
            {
                hero.ChangeState("idle", false);
                hero.Velocity.X = 0;
            }, HeroiDireitaApatico + 2800);

            this.AddEvent(() =>
            {
                _princesa.TurnRight();
            }, PrincesaOlhaProHeroi);

            // She walks right at slow speed for the 1000 after PrincesaPareceComigo.
            this.AddEvent(() =>
            {
                _princesa.SpeedMode = Princesa.PrincesaSpeeds.SLOW;
            }, PrincesaPareceComigo);

            this.AddEvent(this.MovePrincessToRight, PrincesaPareceComigo);

            this.AddEvent(this.StopPrincess, PrincesaPareceComigo + 1000);

            // She is Preocupada for the 800 before PrincesaSeVira, then goes back to Idle and
            // turns left at that time.
            this.AddEvent(() =>
            {
                _princesa.ChangeState(Princesa.PrincesaStates.Preocupada);

            }, PrincesaSeVira - 800);

            this.AddEvent(() =>
            {
                _princesa.ChangeState(Princesa.PrincesaStates.Idle);
            }, PrincesaSeVira);

            this.AddEvent(() =>
            {
                _princesa.TurnLeft();
            }, PrincesaSeVira);

            // Here a vertical velocity of -2 is set directly instead of calling Jump.
            this.AddEvent(() =>
            {
                _princesa.Velocity.Y = -2.0f;
            }, PrincesaHeroica);

            this.AddEvent(() =>
            {
                _princesa.TurnRight();
            }, PrincesaSeViraPraIrEmbora);

            // From PrincesaVaiEmbora she runs right at fast speed, and Jump(0f) is called 700
            // later.
            this.AddEvent(() =>
            {
                _princesa.SpeedMode = Princesa.PrincesaSpeeds.FAST;
            }, PrincesaVaiEmbora);
            
            this.AddEvent(this.MovePrincessToRight, PrincesaVaiEmbora);
            this.AddEvent(() => { _princesa.Jump(0f); }, PrincesaVaiEmbora + 700);

            // An empty action at FimDaCutscene, 33582 before the delay, which is the latest time
            // in this scene.
            this.AddEvent(() =>
            {
            }, FimDaCutscene);
        }

        /// <summary>
        /// This has the same Hang check as the other scenes, a -5 jump once TimeOnHang reaches 20.
        /// </summary>
        private void PrincesaWallJump()
        {
            if (this._princesa.CurrentState == Princesa.PrincesaStates.Hang && this._princesa.TimeOnHang >= 20)
                this._princesa.Jump(-5.0f);
        }

        private void MovePrincessToLeft() { this._princesa.VirtualHorizontalAnalogicStickX = -1; }
        private void MovePrincessToRight() { this._princesa.VirtualHorizontalAnalogicStickX = 1; }
        private void StopPrincess() { this._princesa.VirtualHorizontalAnalogicStickX = 0; }

        /// <summary>
        /// Cleanup on end: the hero gets gravity and idle, Wall2 is triggered, the camera goes back
        /// to FORWARD with both overrides cleared, and the princess is flagged kill if present.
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
