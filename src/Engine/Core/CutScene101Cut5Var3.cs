/*
 * Runs a shorter version of the music-timed scene that has no hero blink or attack cues. The
 * constructor finds the princess, lends both combo flags, and shifts every cue by the time left in
 * the current harmony. It then queues the hero's walking input and the princess's timed turns and
 * walks. While she walks along the lights and back, the camera is moved by hand. A snapshot is
 * taken first, a per-run pan event adds to it, and a final event releases the camera.
 * OnCutsceneEnd restores the combo flags and camera states.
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
    class CutScene101Cut5Var3 : Cutscene
    {
        Princesa _princesa;

        /// <summary>
        /// Hand-driven camera position; the snapshot event fills it and the pan event advances it.
        /// </summary>
        Vector2 _cameraPos;

        /// <summary>
        /// Player combo flags saved before being forced on and written back in OnCutsceneEnd.
        /// </summary>
        bool _hasDoubleAttack;
        bool _hasTripleAttack;

        Rectangle _area;

        int HeroiAndaUmPouco = 1000;
        int PrincesaAteLuzEVira = 2000;
        int HeroiJaViuAsLuzes = 3000;

        /// <summary>
        /// Cue times for this shorter timeline. After the walk back, the next turn comes at 17554,
        /// soon after the 4100 walk back from 13140 ends at 17240.
        /// </summary>
        int PrincesaAndaPelasLuzes = 8727;
        int PrincesaVoltaPelasLuzes = 13140;
        int PrincesaSeViraPraEsquerda = 17554;
        int PrincesaAndaPoucoDireita = 22754;
        int PrincesaJaBuscouCaminho = 26282;
        
        int PrincesaOlhaPraFrenteERelaxa = 30582;

        int FimDaCutscene = 31582;
        
        public CutScene101Cut5Var3(Rectangle area, string name) : base(area, name)
        {
            _area = area;

            _princesa = Sandbox.Self.GetObjectByName<Princesa>("PrincesaFinal");

            // Must be read before the overwrite below, or the restore at the end would write true
            // back.
            _hasDoubleAttack = Save.StageSave.saveInfo.hasCombo;
            _hasTripleAttack = Save.StageSave.saveInfo.hasSecondCombo;

            Save.StageSave.saveInfo.hasCombo = true;
            Save.StageSave.saveInfo.hasSecondCombo = true;
            
            hero.ApplyGravity = true;
            hero.animation.flippedHorizontally = false;

            Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.FORWARD;

            uint position;
            MusicManager.Self.musicBaseChannel.getPosition(out position, FMOD.TIMEUNIT.MS);
            // Remaining time in the current harmony, made positive. Example: duration 4000, entry
            // 0, position 4300 gives |4000 − 4300| = 300.
            int offset = (int)(MusicManager.Self.currentHarmony.duration - (position - MusicManager.Self.currentHarmony.entry_time));
            offset = Math.Abs(offset);

            // If the harmony is within verificationOffset of its end, the next event is started
            // and its melody is set offset ms in.
            if (offset < MusicManager.Self.verificationOffset)
            {
                MusicManager.Self.currentEvent.melodyChannel.stop();
                MusicManager.Self.TryPlayNextEvent();
                MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)offset, FMOD.TIMEUNIT.MS);
            }

            // The same offset is added to every cue, so with offset 300 PrincesaAndaPelasLuzes
            // becomes 9027 and the gaps stay as written.
            HeroiAndaUmPouco += offset;
            PrincesaAteLuzEVira += offset;
            HeroiJaViuAsLuzes += offset;

            PrincesaAndaPelasLuzes += offset;
            PrincesaVoltaPelasLuzes += offset;
            PrincesaSeViraPraEsquerda += offset;
            PrincesaAndaPoucoDireita += offset;
            PrincesaJaBuscouCaminho += offset;
            
            PrincesaOlhaPraFrenteERelaxa += offset;

            FimDaCutscene += offset;

            // The hero's only inputs are RIGHT from 0 to 200 and for 400 from HeroiAndaUmPouco.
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
           
            // Snapshot taken 20 ms before the pan so movement is added to the camera's real
            // position, not to a zero vector.
            AddEvent(() =>
            {
                _cameraPos = Sandbox.Self.camera.position;
            }, PrincesaAndaPelasLuzes - 20);
            // Each run adds 0.8 × RunSpeed × stick to X, following her walk right (+1) or left
            // (−1) and holding while she is stopped (0).
            AddEvent(() =>
            {
                _cameraPos.X += _princesa.RunSpeed * _princesa.VirtualHorizontalAnalogicStickX * 0.8f;
                Sandbox.Self.camera.OverridePosition(_cameraPos);
            }, PrincesaAndaPelasLuzes, PrincesaVoltaPelasLuzes + 4100);
            // The camera override ends 100 ms after the pan window.
            AddEvent(() =>
            {
                Sandbox.Self.camera.isOverrided = false;
            }, PrincesaVoltaPelasLuzes + 4200);
            // She walks right for 4100, then from PrincesaVoltaPelasLuzes she walks left for 4100.
            AddEvent(() => { _princesa.TurnRight(); }, PrincesaAndaPelasLuzes);
            AddEvent(() => { _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL; }, PrincesaAndaPelasLuzes);
            AddEvent(MovePrincessToRight, PrincesaAndaPelasLuzes);
            AddEvent(StopPrincess, PrincesaAndaPelasLuzes + 4100);
            AddEvent(() => { _princesa.TurnLeft(); }, PrincesaVoltaPelasLuzes);
            AddEvent(() => { _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL; }, PrincesaVoltaPelasLuzes);
            AddEvent(MovePrincessToLeft, PrincesaVoltaPelasLuzes);
            AddEvent(StopPrincess, PrincesaVoltaPelasLuzes + 4100);
            // She turns left, then turns right and walks 800. She turns left again at
            // PrincesaJaBuscouCaminho and walks right from +1000 to +1700.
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
        /// Puts back gravity, the idle state, the forward camera and the saved combo flags, and
        /// clears both camera overrides.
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
