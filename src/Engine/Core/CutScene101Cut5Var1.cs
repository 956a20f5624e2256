/*
 * Runs a scripted scene for the hero and the princess on a timeline lined up with the music. The
 * constructor finds the princess and lends the hero both combo flags. It then measures how much of
 * the current harmony is left and shifts every cue time by that amount. Hero moves are queued as
 * CutsceneCommand inputs, and princess or hero changes as timed AddEvent callbacks. The princess
 * is steered only by setting her virtual stick value through the small movement helpers.
 * OnCutsceneEnd undoes the combo and camera changes, then starts CutScene101TrueEnding on the same
 * area.
 */
using MelneTia.Core;
using MelneTia.Objects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using System;
using Microsoft.Xna.Framework;
using MelneTia.Engine.Music;

namespace MelneTia.Engine.Core
{
    class CutScene101Cut5Var1 : Cutscene
    {
        /// <summary>
        /// Looked up by name in the constructor; every princess callback queued below acts on this
        /// reference.
        /// </summary>
        Princesa _princesa;

        /// <summary>
        /// The player's combo flags as they stood before the constructor turned them on;
        /// OnCutsceneEnd writes these back.
        /// </summary>
        bool _hasDoubleAttack;
        bool _hasTripleAttack;

        Rectangle _area;

        /// <summary>
        /// Cue times in the same milliseconds as the music offset, which the constructor adds to
        /// each of them before scheduling.
        /// </summary>
        int HeroiAndaUmPouco = 1000;
        int PrincesaAteLuzEVira = 2000;
        int HeroiJaViuAsLuzes = 3000;
        int HeroiDaPiscadinha = 9527;
        int HeróiAtacaOAr = 11727;
        int PrincesaViraDireitaESorri = 13427;

        public CutScene101Cut5Var1(Rectangle area, string name) : base(area, name)
        {
            _area = area;

            _princesa = Sandbox.Self.GetObjectByName<Princesa>("PrincesaFinal");

            // Read before the overwrite below; swapping the two steps would store true and lose
            // the player's real flags when the scene ends.
            _hasDoubleAttack = Save.StageSave.saveInfo.hasCombo;
            _hasTripleAttack = Save.StageSave.saveInfo.hasSecondCombo;

            Save.StageSave.saveInfo.hasCombo = true;
            Save.StageSave.saveInfo.hasSecondCombo = true;
            
            hero.ApplyGravity = true;
            hero.animation.flippedHorizontally = false;

            Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.FORWARD;

            uint position;
            // Offset is the time left in the current harmony: its duration minus the time played
            // since its entry, made positive. Example: duration 8000, entry 2000, position 9000
            // gives 8000 − 7000 = 1000.
            MusicManager.Self.musicBaseChannel.getPosition(out position, FMOD.TIMEUNIT.MS);
            int offset = (int)(MusicManager.Self.currentHarmony.duration - (position - MusicManager.Self.currentHarmony.entry_time));
            offset = Math.Abs(offset);

            // When the harmony is that close to its end, the melody is stopped, the next event is
            // started and its melody is placed offset ms in.
            if (offset < MusicManager.Self.verificationOffset)
            {
                MusicManager.Self.currentEvent.melodyChannel.stop();
                MusicManager.Self.TryPlayNextEvent();
                MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)offset, FMOD.TIMEUNIT.MS);
            }

            // Every cue moves by the same offset, so the gaps between them stay the same; with
            // offset 1000, HeroiAndaUmPouco becomes 2000 and HeróiAtacaOAr 12727.
            HeroiAndaUmPouco += offset;
            PrincesaAteLuzEVira += offset;
            HeroiJaViuAsLuzes += offset;
            HeroiDaPiscadinha += offset;
            HeróiAtacaOAr += offset;
            PrincesaViraDireitaESorri += offset;

            // Hero input: RIGHT is held from 0 to 200, then again for 400 from HeroiAndaUmPouco.
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0, 200));
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, HeroiAndaUmPouco, HeroiAndaUmPouco + 400));
            // At PrincesaAteLuzEVira the princess faces right at normal speed and walks for 400.
            // She then stops and looks left, right and left at +450, +850 and +1250.
            AddEvent(() => { _princesa.TurnRight(); }, PrincesaAteLuzEVira);
            AddEvent(() => { _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL; }, PrincesaAteLuzEVira);
            AddEvent(MovePrincessToRight, PrincesaAteLuzEVira);
            AddEvent(StopPrincess, PrincesaAteLuzEVira + 400);
            AddEvent(() => { _princesa.TurnLeft(); }, PrincesaAteLuzEVira + 450);
            AddEvent(() => { _princesa.TurnRight(); }, PrincesaAteLuzEVira + 850);
            AddEvent(() => { _princesa.TurnLeft(); }, PrincesaAteLuzEVira + 1250);
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, HeroiAndaUmPouco, HeroiAndaUmPouco + 400));
           
            AddEvent(() =>
            {
                hero.ChangeState("idle_piscada", false);
            }, HeroiDaPiscadinha);
            // Four ATTACK presses at +0, +200, +550 and +750. The hero sprite is mirrored from
            // +500 to +1000, so the last two presses happen while it is flipped.
            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, HeróiAtacaOAr));
            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, HeróiAtacaOAr + 200));
            AddEvent(() =>
            {
                hero.animation.flippedHorizontally = true;
            }, HeróiAtacaOAr + 500);
            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, HeróiAtacaOAr + 550));
            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, HeróiAtacaOAr + 750));
            AddEvent(() =>
            {
                hero.animation.flippedHorizontally = false;
            }, HeróiAtacaOAr + 1000);
            AddEvent(() => { _princesa.TurnRight(); }, PrincesaViraDireitaESorri);
        }

        /// <summary>
        /// Jumps only when she is in Hang and TimeOnHang is at least 20; Jump is passed -5.
        /// </summary>
        void PrincesaWallJump()
        {
            if(_princesa.CurrentState == Princesa.PrincesaStates.Hang && _princesa.TimeOnHang >= 20)
            {
                _princesa.Jump(-5);
            }
        }

        void MovePrincessToLeft()
        {
            _princesa.VirtualHorizontalAnalogicStickX = -1;
        }

        void MovePrincessToRight()
        {
            _princesa.VirtualHorizontalAnalogicStickX = 1;
        }

        void StopPrincess()
        {
            _princesa.VirtualHorizontalAnalogicStickX = 0;
        }

        /// <summary>
        /// Gravity, the idle state and the forward camera state are set again, the stored combo
        /// flags are restored and both camera overrides are cleared. All of this happens before the
        /// next cutscene is triggered, so it starts without this scene's overrides.
        /// </summary>
        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            hero.ChangeState("idle", true);
            Sandbox.Self.cameraManager.horizontalState = CameraManager.HorizontalState.FORWARD;

            Save.StageSave.saveInfo.hasCombo = _hasDoubleAttack;
            Save.StageSave.saveInfo.hasSecondCombo = _hasTripleAttack;

            Sandbox.Self.cameraManager.overrideVerticalState = null;
            Sandbox.Self.cameraManager.overrideHorizontalState = null;

            CutSceneManager.TriggerCutscene(typeof(CutScene101TrueEnding).Name, _area);
        }
    }
}
