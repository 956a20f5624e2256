/*
 * Plays a later scene between the hero and a second princess NPC. It aligns its timeline with the
 * music before queuing timed animation changes, princess movements and simulated hero inputs. The
 * constructor measures how far the current harmony is from its end on the FMOD base channel and
 * may move the melody to the next event at that point. It then adds that distance to every
 * scheduled time except the first input. The princess is steered only by setting its virtual
 * stick, and OnCutsceneEnd triggers Wall2, fixes the camera forward, clears both camera overrides
 * and kills the princess.
 */
using System;
using MelneTia.Core;
using MelneTia.Objects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Engine.Core
{
    class CutScene101Mid : Cutscene
    {
        #region Attributes

        Princesa _princesa;

        /// <summary>
        /// Base times for the script. Every use adds offset, so the whole script slides with the
        /// music.
        /// </summary>
        int HeroiSeAproximaEBateOPe = 236;
        int HeroiIrritado = 736;
        int PrincesaAssustada = 3528;
        int PrincesaVaiEVolta = 4430;
        int PrincesaSaiPraLa = 6823;
        int HeroiSeAproximaApatico = 9000;
        int PrincesaIrritada = 11028;
        int PrincesaCaminhaPraLonge = 15230;
        int PrincesaCaminhaRapidoProHeroi = 17478;
        int PrincesaVaiEmbora = 22656;
        int HeroiOlhaPraCima = 24186;
        int HeroiAndaUmPouco = 26782;
        int FimDaCutscene = 27366;
        
        #endregion
        
        public CutScene101Mid(Rectangle area, string name) : base(area, name)
        {
            #region Configurations

            _princesa = Sandbox.Self.GetObjectByName<Princesa>("PrincesaMid");

            // Past checkpoint 2 the scene is marked ended and Wall2 is triggered, with no events
            // queued and no change to the music.
            if (Sandbox.Self.checkPoint > 2)
			{
                cutSceneEnded = true;
                Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
                return;
            }

            int offset = 0;
            uint value = 0;
            // value is the base channel position in milliseconds. offset is the harmony duration
            // minus the time elapsed since its entry_time, made positive. Example: duration 8000,
            // entry_time 1000 and value 8500 give 8000 - 7500 = 500; value 9500 gives -500, which
            // also becomes 500.
            Music.MusicManager.Self.musicBaseChannel.getPosition(out value, FMOD.TIMEUNIT.MS);
            offset = (int)(Music.MusicManager.Self.currentHarmony.duration - (value - Music.MusicManager.Self.currentHarmony.entry_time));
            offset = Math.Abs(offset);

            // Only below verificationOffset is the melody stopped, TryPlayNextEvent called and
            // currentEvent's melody channel set to offset ms. The offset is added to the event
            // times in either case.
            if (offset < Music.MusicManager.Self.verificationOffset)
            {
                Music.MusicManager.Self.currentEvent.melodyChannel.stop();
                Music.MusicManager.Self.TryPlayNextEvent();
                Music.MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)offset, FMOD.TIMEUNIT.MS);
            }

            _princesa.TurnLeft();

            var markers = Sandbox.Self.GetObjects<CustomMarker>();

            hero.ApplyGravity = true;
            hero.animation.flippedHorizontally = false;
            Sandbox.Self.cameraManager.overrideHorizontalState = MelneTia.Objects.CameraManager.HorizontalState.FORWARD;
            hero.ChangeState("idle", false);
            #endregion

            // This first input is the only one not shifted by offset. The next RIGHT input runs
            // from 236 + offset to 736 + offset.
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0, 200));
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, HeroiSeAproximaEBateOPe + offset, HeroiSeAproximaEBateOPe + 500 + offset));

            AddEvent(() => { hero.ChangeState("cutscene-raiva", false); }, HeroiIrritado + 50 + offset);
            AddEvent(() => { hero.ChangeState("idle", false); }, PrincesaAssustada + offset);

            // Princess reacts 200 before the hero drops back to idle at PrincesaAssustada.
            AddEvent(() => { _princesa.ChangeState(Princesa.PrincesaStates.Espanto); }, PrincesaAssustada - 200 + offset);
            AddEvent(() => { _princesa.ChangeState(Princesa.PrincesaStates.IdleFront); }, PrincesaAssustada + 600 + offset);

            // FAST speed and the leftward move start together. The move lasts 300, and the
            // princess turns Irritada 50 after stopping.
            AddEvent(() => { _princesa.SpeedMode = Princesa.PrincesaSpeeds.FAST; }, PrincesaVaiEVolta + offset);
            AddEvent(() => MovePrincessToLeft(), PrincesaVaiEVolta + offset);
            AddEvent(() => StopPrincess(), PrincesaVaiEVolta + 300 + offset);

            AddEvent(() => { _princesa.ChangeState(Princesa.PrincesaStates.Irritada); }, PrincesaVaiEVolta + 350 + offset);
            AddEvent(() => { hero.ChangeState("cutscene-apatico", false); }, PrincesaVaiEVolta + 350 + offset);
            
            AddEvent(() => { _princesa.ChangeState(Princesa.PrincesaStates.IdleFront); }, PrincesaVaiEVolta + 900 + offset);

            AddEvent(() => { _princesa.TurnRight(); }, PrincesaSaiPraLa + offset);
            AddEvent(() => { _princesa.SpeedMode = Princesa.PrincesaSpeeds.SLOW; }, PrincesaSaiPraLa + offset);
            AddEvent(() => MovePrincessToRight(), PrincesaSaiPraLa + offset);
            AddEvent(() => StopPrincess(), PrincesaSaiPraLa + 700 + offset);

            
            // Hero walks right in this state for 500. At the end of that input the next event
            // switches to cutscene-apatico and zeroes X velocity, so the walk ends there.
            AddEvent(() => { hero.ChangeState("andando_cabisbaixo_direita", false); }, HeroiSeAproximaApatico + offset);
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, HeroiSeAproximaApatico + offset, HeroiSeAproximaApatico + 500 + offset));
            AddEvent(() =>
            {
                hero.ChangeState("cutscene-apatico", false);
                hero.Velocity.X = 0;
            }, HeroiSeAproximaApatico + 500 + offset);

            
            
            AddEvent(() => { hero.ChangeState("idle", false); }, PrincesaIrritada - 600 + offset);

            AddEvent(() => { _princesa.ChangeState(Princesa.PrincesaStates.Irritada); }, PrincesaIrritada + 200 + offset);
            AddEvent(() =>
            {
                _princesa.ChangeState(Princesa.PrincesaStates.IdleFront);
                _princesa.TurnLeft();
            }, PrincesaIrritada + 1600 + offset);

            AddEvent(() => { _princesa.TurnRight(); }, PrincesaCaminhaPraLonge + offset);
            AddEvent(() => { _princesa.SpeedMode = Princesa.PrincesaSpeeds.SLOW; }, PrincesaCaminhaPraLonge + offset);
            AddEvent(() => MovePrincessToRight(), PrincesaCaminhaPraLonge + offset);
            AddEvent(() => StopPrincess(), PrincesaCaminhaPraLonge + 600 + offset);

            // Turning and NORMAL speed happen at once, but the leftward walk waits 700 and then
            // lasts 500.
            AddEvent(() => { _princesa.TurnLeft(); }, PrincesaCaminhaRapidoProHeroi + offset);
            AddEvent(() => { _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL; }, PrincesaCaminhaRapidoProHeroi + offset);
            AddEvent(() => MovePrincessToLeft(), PrincesaCaminhaRapidoProHeroi + 700 + offset);

            AddEvent(() => StopPrincess(), PrincesaCaminhaRapidoProHeroi + 1200 + offset);

            // Leaving sequence: a rightward run from +200, a jump at +300 and a stop at +1100.
            // After that come a turn, a leftward move at +1250, a second jump at +1300 and a stop
            // at +1800.
            AddEvent(() => { _princesa.TurnRight(); }, PrincesaVaiEmbora + offset);
            AddEvent(() => { _princesa.SpeedMode = Princesa.PrincesaSpeeds.FAST; }, PrincesaVaiEmbora + offset);
            AddEvent(() => MovePrincessToRight(), PrincesaVaiEmbora + 200 + offset);

            AddEvent(() => { _princesa.Jump(-7.5f); }, PrincesaVaiEmbora + 300 + offset);

            AddEvent(() => StopPrincess(), PrincesaVaiEmbora + 1100 + offset);

            AddEvent(() => { _princesa.TurnLeft(); }, PrincesaVaiEmbora + 1200 + offset);
            AddEvent(() => MovePrincessToLeft(), PrincesaVaiEmbora + 1250 + offset);
            AddEvent(() => { _princesa.Jump(-8f); }, PrincesaVaiEmbora + 1300 + offset);
            AddEvent(() => StopPrincess(), PrincesaVaiEmbora + 1800 + offset);

            AddEvent(() => { hero.ChangeState("olhandoCima", false); }, HeroiOlhaPraCima + offset);
            AddEvent(() => { hero.ChangeState("idle_batendo_pe", false); }, HeroiOlhaPraCima + 1000 + offset);

            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, HeroiAndaUmPouco + offset, HeroiAndaUmPouco + 500 + offset));

            // The action does nothing; this entry contributes only its time, FimDaCutscene +
            // offset.
            AddEvent(() =>
            {
            }, FimDaCutscene + offset);
        }

        #region Methods

        void MovePrincessToLeft() => _princesa.VirtualHorizontalAnalogicStickX = -1f;

        void MovePrincessToRight() => _princesa.VirtualHorizontalAnalogicStickX = 1f;

        void StopPrincess() => _princesa.VirtualHorizontalAnalogicStickX = 0;

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            hero.ChangeState("idle", true);


            Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
            // Horizontal state is fixed to FORWARD, the value the override held during the scene,
            // before both overrides are cleared.
            Sandbox.Self.cameraManager.horizontalState = MelneTia.Objects.CameraManager.HorizontalState.FORWARD;
            Sandbox.Self.cameraManager.overrideVerticalState = null;
            Sandbox.Self.cameraManager.overrideHorizontalState = null;

            _princesa.kill = true;
        }

        #endregion
    }
}
