/*
 * Runs a longer version of the same music-timed scene. The constructor finds the princess, lends
 * the hero both combo flags, and shifts every cue by the time left in the current harmony. It then
 * queues hero inputs and timed princess or hero callbacks. In the middle the princess walks along
 * and back, and the camera is moved by hand to follow her. A snapshot is taken first, a per-run
 * pan event then adds to it, and a final event releases the camera. Later she makes more turns and
 * short walks. OnCutsceneEnd restores the combo flags and camera states and starts no further
 * scene.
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
    class CutScene101Cut5Var2 : Cutscene
    {
        Princesa _princesa;

        /// <summary>
        /// Camera position that the pan event moves by hand while the princess walks; it is filled
        /// from the live camera just before the pan starts.
        /// </summary>
        Vector2 _cameraPos;

        /// <summary>
        /// Combo flags saved before the constructor forces them on; OnCutsceneEnd puts these values
        /// back.
        /// </summary>
        bool _hasDoubleAttack;
        bool _hasTripleAttack;

        Rectangle _area;

        int HeroiAndaUmPouco = 1000;
        int PrincesaAteLuzEVira = 2000;
        int HeroiJaViuAsLuzes = 3000;

        /// <summary>
        /// The walk along the lights and back, the later turns and the end time are cue times too,
        /// and each is shifted by the same music offset.
        /// </summary>
        int PrincesaAndaPelasLuzes = 8727;
        int PrincesaVoltaPelasLuzes = 13140;

        int HeroiDaPiscadinha = 18354;
        int HeróiAtacaOAr = 20554;
        
        int PrincesaViraDireitaESorri = 22254;
        int PrincesaSeViraPraEsquerda = 26282;
        int PrincesaAndaPoucoDireita = 31482;
        int PrincesaJaBuscouCaminho = 35009;
        
        int PrincesaOlhaPraFrenteERelaxa = 39309;

        int FimDaCutscene = 40309;
        
        public CutScene101Cut5Var2(Rectangle area, string name) : base(area, name)
        {
            _area = area;

            _princesa = Sandbox.Self.GetObjectByName<Princesa>("PrincesaFinal");

            // Saved before the overwrite; the other order would store true and the player's own
            // flags would be lost at the end.
            _hasDoubleAttack = Save.StageSave.saveInfo.hasCombo;
            _hasTripleAttack = Save.StageSave.saveInfo.hasSecondCombo;

            Save.StageSave.saveInfo.hasCombo = true;
            Save.StageSave.saveInfo.hasSecondCombo = true;
            
            hero.ApplyGravity = true;
            hero.animation.flippedHorizontally = false;

            Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.FORWARD;

            uint position;
            MusicManager.Self.musicBaseChannel.getPosition(out position, FMOD.TIMEUNIT.MS);
            // Time left in the current harmony, made positive. Example: duration 6000, entry 1000,
            // position 6500 gives 6000 − 5500 = 500.
            int offset = (int)(MusicManager.Self.currentHarmony.duration - (position - MusicManager.Self.currentHarmony.entry_time));
            offset = Math.Abs(offset);

            // Near the harmony's end, the melody is stopped, the next event is started, and its
            // melody is set offset ms in.
            if (offset < MusicManager.Self.verificationOffset)
            {
                MusicManager.Self.currentEvent.melodyChannel.stop();
                MusicManager.Self.TryPlayNextEvent();
                MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)offset, FMOD.TIMEUNIT.MS);
            }

            // The same offset is added to every cue, keeping their spacing; with offset 500,
            // PrincesaAndaPelasLuzes becomes 9227 and FimDaCutscene 40809.
            HeroiAndaUmPouco += offset;
            PrincesaAteLuzEVira += offset;
            HeroiJaViuAsLuzes += offset;

            PrincesaAndaPelasLuzes += offset;
            PrincesaVoltaPelasLuzes += offset;

            HeroiDaPiscadinha += offset;
            HeróiAtacaOAr += offset;

            PrincesaViraDireitaESorri += offset;
            PrincesaSeViraPraEsquerda += offset;
            PrincesaAndaPoucoDireita += offset;
            PrincesaJaBuscouCaminho += offset;
            
            PrincesaOlhaPraFrenteERelaxa += offset;

            FimDaCutscene += offset;

            // The hero holds RIGHT from 0 to 200 and for 400 from HeroiAndaUmPouco. At
            // PrincesaAteLuzEVira the princess walks right for 400, then looks left, right and
            // left.
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0, 200));
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, HeroiAndaUmPouco, HeroiAndaUmPouco + 400));
            AddEvent(() => { _princesa.TurnRight(); }, PrincesaAteLuzEVira);
            AddEvent(() => { _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL; }, PrincesaAteLuzEVira);
            AddEvent(MovePrincessToRight, PrincesaAteLuzEVira);
            AddEvent(StopPrincess, PrincesaAteLuzEVira + 400);
            AddEvent(() => { _princesa.TurnLeft(); }, PrincesaAteLuzEVira + 450);
            AddEvent(() => { _princesa.TurnRight(); }, PrincesaAteLuzEVira + 850);
            AddEvent(() => { _princesa.TurnLeft(); }, PrincesaAteLuzEVira + 1250);
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, HeroiAndaUmPouco, HeroiAndaUmPouco + 400));
           
            // Taken 20 ms before the pan begins, so _cameraPos starts from where the camera really
            // is rather than from zero.
            AddEvent(() =>
            {
                _cameraPos = Sandbox.Self.camera.position;
            }, PrincesaAndaPelasLuzes - 20);
            // Runs over the window from PrincesaAndaPelasLuzes to PrincesaVoltaPelasLuzes + 4100.
            // Each run adds 0.8 × RunSpeed × stick to X, so the camera follows her right (+1),
            // left (−1) or holds (0). Example: RunSpeed 5 gives +4 per run while she walks right.
            AddEvent(() =>
            {
                _cameraPos.X += _princesa.RunSpeed * _princesa.VirtualHorizontalAnalogicStickX * 0.8f;
                Sandbox.Self.camera.OverridePosition(_cameraPos);
            }, PrincesaAndaPelasLuzes, PrincesaVoltaPelasLuzes + 4100);
            // Hands the camera back 100 ms after the pan window closes.
            AddEvent(() =>
            {
                Sandbox.Self.camera.isOverrided = false;
            }, PrincesaVoltaPelasLuzes + 4200);
            // She walks right for 4100 from PrincesaAndaPelasLuzes. With the base values that
            // stops at 12827, before the walk back starts at 13140. The walk back also lasts 4100.
            AddEvent(() => { _princesa.TurnRight(); }, PrincesaAndaPelasLuzes);
            AddEvent(() => { _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL; }, PrincesaAndaPelasLuzes);
            AddEvent(MovePrincessToRight, PrincesaAndaPelasLuzes);
            AddEvent(StopPrincess, PrincesaAndaPelasLuzes + 4100);
            AddEvent(() => { _princesa.TurnLeft(); }, PrincesaVoltaPelasLuzes);
            AddEvent(() => { _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL; }, PrincesaVoltaPelasLuzes);
            AddEvent(MovePrincessToLeft, PrincesaVoltaPelasLuzes);
            AddEvent(StopPrincess, PrincesaVoltaPelasLuzes + 4100);
            // Hero blink state, then four ATTACK presses at +0, +200, +550 and +750, with the
            // sprite mirrored from +500 to +1000.
            AddEvent(() =>
            {
                hero.ChangeState("idle_piscada", false);
            }, HeroiDaPiscadinha);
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
            // Later she turns right, then left, and makes two short walks right. The first lasts
            // 800 from PrincesaAndaPoucoDireita. The second turns her left at
            // PrincesaJaBuscouCaminho, then walks right from +1000 to +1700.
            AddEvent(() => { _princesa.TurnRight(); }, PrincesaViraDireitaESorri);
            AddEvent(() => { _princesa.TurnLeft(); }, PrincesaSeViraPraEsquerda);
            AddEvent(() => { _princesa.TurnRight(); }, PrincesaAndaPoucoDireita);
            AddEvent(() => { _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL; }, PrincesaAndaPoucoDireita);
            AddEvent(MovePrincessToRight, PrincesaAndaPoucoDireita);
            AddEvent(StopPrincess, PrincesaAndaPoucoDireita + 800);
            AddEvent(() => { _princesa.TurnLeft(); }, PrincesaJaBuscouCaminho);
            AddEvent(() => { _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL; }, PrincesaJaBuscouCaminho + 1000);
            AddEvent(MovePrincessToRight, PrincesaJaBuscouCaminho + 1000);
            AddEvent(StopPrincess, PrincesaJaBuscouCaminho + 1700);
            AddEvent(() =>
            {
            }, FimDaCutscene);
        }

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
        /// Restores gravity, the idle state, the camera states and the saved combo flags; unlike
        /// CutScene101Cut5Var1 it triggers no next cutscene.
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
        }
    }
}
