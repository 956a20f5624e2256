/*
 * Scripts the closing scene in which the hero meets the princess named "PrincesaFinal", she
 * attacks, both walk into a temple door, and the stage is finished. Unlike the other two scenes
 * there is no checkpoint skip, and the music delay is measured before any object is looked up. Two
 * CustomMarker areas steer the action: TrueEndingSpacing limits how far each character walks, and
 * TrueEndingTheDoor decides when each moves to sprite layer 1. OnCutsceneEnd calls ChangeLevel,
 * which records the stage as beaten, saves, and sets the next stage to world 10, stage 2.
 */
using System;
using MelneTia.Core;
using MelneTia.Engine.Music;
using MelneTia.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Engine.Core
{
    internal class CutScene101TrueEnding : Cutscene
    {
        private readonly Princesa _princesa;

        /// <summary>
        /// Marker rectangles are read once in the constructor; only their Left and Right edges are
        /// compared with X positions.
        /// </summary>
        private readonly Rectangle _spacing;
        private readonly Rectangle _doorInfo;
        private readonly TempleDoor templeDoor;

        private int HeroiAteLuzEsquerda = 1000;
        private int HeroiDireitaEApatico = 3000;
        private int HeroiEsquerdaComRaiva = 6000;
        private int PrincesaAteHeroi = 7500;
        private int PrincesaAtacando = 10000;
        private int Comemoracao = 13000;
        private int AndarPraDentro = 16000;
        private int FimDaCutscene = 21000;

        public CutScene101TrueEnding(Rectangle area, string name)
            : base(area, name)
        {
            uint currentPosition = 0;

            MusicManager.Self.musicBaseChannel.getPosition(out currentPosition, FMOD.TIMEUNIT.MS);
            // Time left in the current harmony, made positive: duration 6000 with 7000 elapsed
            // since entry_time gives -1000, which becomes 1000.
            int restingTimeForNextLoop = (int)(MusicManager.Self.currentHarmony.duration - (currentPosition - MusicManager.Self.currentHarmony.entry_time));

            restingTimeForNextLoop = Math.Abs(restingTimeForNextLoop);

            // Under verificationOffset the next event's melody is started at that remainder.
            if (restingTimeForNextLoop < MusicManager.Self.verificationOffset)
            {
                MusicManager.Self.currentEvent.melodyChannel.stop();
                MusicManager.Self.TryPlayNextEvent();
                MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)restingTimeForNextLoop, FMOD.TIMEUNIT.MS);
            }

            HeroiAteLuzEsquerda += restingTimeForNextLoop;
            HeroiDireitaEApatico += restingTimeForNextLoop;
            HeroiEsquerdaComRaiva += restingTimeForNextLoop;
            PrincesaAteHeroi += restingTimeForNextLoop;
            PrincesaAtacando += restingTimeForNextLoop;
            Comemoracao += restingTimeForNextLoop;
            FimDaCutscene += restingTimeForNextLoop;

            _princesa = Sandbox.Self.GetObjectByName<Princesa>("PrincesaFinal");
            _princesa.TurnRight();
            _spacing = (Sandbox.Self.GetObjectByName<CustomMarker>("TrueEndingSpacing")).area;
            _doorInfo = (Sandbox.Self.GetObjectByName<CustomMarker>("TrueEndingTheDoor")).area;
            templeDoor = Sandbox.Self.GetObjectByName<TempleDoor>("TempleDoor");

            hero.ApplyGravity = true;
            hero.animation.flippedHorizontally = false;
            Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;

            this.commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0, 200));

            // During its 800 window, while the hero is still left of the spacing marker's left
            // edge, a RIGHT command starting at 0 is appended.
            this.eventList.Add(new CutsceneEvent(() =>
            {
                if (hero.Position.X < _spacing.Left)
                    this.commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
            }, HeroiAteLuzEsquerda, HeroiAteLuzEsquerda + 800));

            // He then walks left at -1.2 for 750 and turns apathetic 50 after that window.
            this.eventList.Add(new CutsceneEvent(() =>
            {
                hero.animation.flippedHorizontally = true;
                hero.ChangeState("andando_cabisbaixo_cutscene", false);
                hero.Velocity.X = -1.2f;
            }, HeroiDireitaEApatico, HeroiDireitaEApatico + 750));

            this.AddEvent(() =>
            {
                hero.ChangeState("cutscene-apatico", false);
                hero.Velocity.X = 0;
            }, HeroiDireitaEApatico + 800);

            // 1000 after HeroiEsquerdaComRaiva he is flipped and shows the angry closed-eyes pose.
            this.AddEvent(() =>
            {
                hero.animation.flippedHorizontally = true;
                hero.ChangeState("cutscene-olhosFechadosComRaiva", false);
            }, HeroiEsquerdaComRaiva + 1000);

            // She walks left at normal speed, and 250 later the hero unflips and goes idle.
            this.AddEvent(() =>
            {
                _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL;
            }, PrincesaAteHeroi);

            this.AddEvent(this.MovePrincessToLeft, PrincesaAteHeroi);

            this.AddEvent(() =>
            {
                hero.animation.flippedHorizontally = false;
                hero.ChangeState("idle", false);
            }, PrincesaAteHeroi + 250);

            // Within 800 of PrincesaAteHeroi, once her X is below the spacing marker's right edge,
            // StopPrincess is scheduled at time 0.
            this.eventList.Add(new CutsceneEvent(() =>
            {
                if (_princesa.Position.X < _spacing.Right)
                    AddEvent(this.StopPrincess, 0);
            }, PrincesaAteHeroi, PrincesaAteHeroi + 800));

            // Attack comes first, then DoubleAttack 600 later.
            this.AddEvent(() =>
            {
                _princesa.ChangeState(Princesa.PrincesaStates.Attack);
            }, PrincesaAtacando);

            this.AddEvent(() =>
            {
                _princesa.ChangeState(Princesa.PrincesaStates.DoubleAttack);
            }, PrincesaAtacando + 600);

            // The hero holds the victory pose for 400; at 350 the princess turns right and heads
            // for the door at normal speed.
            this.AddEvent(() =>
            {
                hero.ChangeState("victory", true);
            }, Comemoracao);

            this.AddEvent(() =>
            {
                hero.ChangeState("idle", true);
            }, Comemoracao + 400);

            this.AddEvent(() =>
            {
                _princesa.TurnRight();
            }, Comemoracao + 350);

            this.AddEvent(() =>
            {
                _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL;
            }, Comemoracao + 350);

            this.AddEvent(this.MovePrincessToRight, Comemoracao + 350);

            // This event spans Comemoracao to FimDaCutscene and handles both characters at the
            // door. The princess stops past its right edge. Each one crossing its left edge while
            // not yet on sprite layer 1 is moved to layer 1 and given the door-entering state.
            this.eventList.Add(new CutsceneEvent(() =>
            {
                if (_princesa.Position.X > _doorInfo.Right)
                    AddEvent(this.StopPrincess, 0);

                // The spriteLayer != 1 test limits this switch to one time, because after
                // MoveObjectToLayer she no longer matches.
                if (_princesa.Position.X > _doorInfo.Left && _princesa.spriteLayer != 1)
                {
                    _princesa.lowPriority = true;
                    _princesa.Velocity = Vector2.Zero;
                    _princesa.ChangeState(Princesa.PrincesaStates.EnterDoor);
                    Sandbox.Self.MoveObjectToLayer(_princesa, 1);
                }

                // The hero keeps getting RIGHT commands until he is past the door's right edge.
                if (hero.Position.X < _doorInfo.Right)
                {
                    this.commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
                }

                // When the hero crosses, the princess is also moved to layer 1, so both share it
                // even if she has not crossed yet.
                if (hero.Position.X > _doorInfo.Left && hero.spriteLayer != 1)
                {
                    hero.lowPriority = true;
                    Sandbox.Self.MoveObjectToLayer(hero, 1);
                    Sandbox.Self.MoveObjectToLayer(_princesa, 1);
                    hero.Velocity = Vector2.Zero;
                    hero.ChangeState("walkingIn", false);
                }
                else if (hero.spriteLayer == 1)
                {
                    // Once the hero is on layer 1, his blink is ignored and alpha drops 0.01 each
                    // time this branch runs; from 1.0 it takes 100 runs to reach zero.
                    hero.IgnoreHeroBlink = true;
                    hero.animation.alpha -= 0.0100f;
                }

            }, Comemoracao, FimDaCutscene));


            // The door starts closing 1500 before the end.
            this.AddEvent(() =>
            {
                templeDoor.SetDoorState(TempleDoor.DoorState.Closing);
            }, FimDaCutscene - 1500);

            this.AddEvent(() =>
            {
            }, FimDaCutscene);
        }

        private void PrincesaWallJump()
        {
            if (this._princesa.CurrentState == Princesa.PrincesaStates.Hang && this._princesa.TimeOnHang >= 20)
                this._princesa.Jump(-5.0f);
        }

        private void MovePrincessToLeft() { this._princesa.VirtualHorizontalAnalogicStickX = -1; }
        private void MovePrincessToRight() { this._princesa.VirtualHorizontalAnalogicStickX = 1; }
        private void StopPrincess() { this._princesa.VirtualHorizontalAnalogicStickX = 0; }

        /// <summary>
        /// Finishes the stage: it computes the final score, sets the local ChangeStageTrigger
        /// switch, and sets a global switch named from the current world and stage, so world 1
        /// stage 1 gives "act11Beaten". It then saves and queues world 10, stage 2 from checkpoint
        /// 0.
        /// </summary>
        private void ChangeLevel()
        {
            Sandbox.Self.scoreboard.CalculateFinalScore();
            SwitchManager.local.SetSwitch("ChangeStageTrigger", true);
            // The global switch is written to whichever save is current at this point, before
            // CurrentSave is replaced by StageSave and SaveGame is called.
            Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("act" + Sandbox.Self.currentWorld.ToString() + Sandbox.Self.currentStage.ToString() + "Beaten", true);
            Save.CurrentSave = Save.StageSave;
            Save.SaveGame();
            Sandbox.Self.nextStage = 2;
            Sandbox.Self.nextWorld = 10;
            Sandbox.Self.checkPoint = 0;
        }

        /// <summary>
        /// The hero is left in walkingIn rather than idle, ChangeLevel runs, and the princess is
        /// flagged kill when not null.
        /// </summary>
        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            hero.ChangeState("walkingIn", false);
            this.ChangeLevel();

            if (this._princesa != null)
                _princesa.kill = true;
        }
    }
}
