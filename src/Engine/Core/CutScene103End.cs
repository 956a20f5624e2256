/*
 * Scripts a closing cutscene and first syncs it to the music. It measures how much of the current
 * harmony remains, may restart the melody on the next event, and shifts every timeline beat by
 * that amount. It then places the princess and the sorcerer, reads three hero target points from
 * named CustomMarker objects, and registers timed actions. The hero walks between those points
 * through PositionHero, the princess uses her virtual stick, and the sorcerer eases toward a
 * target through PositionFeiticeiro. A dummy object placed between all three steers the camera.
 */
using System.Linq;
using MelneTia.Core;
using MelneTia.Engine.Music;
using MelneTia.Objects;
using MelneTia.Objects.Bosses;
using MelneTia.Objects.Events;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core
{
    class CutScene103End : Cutscene
    {
        

        #region Timeline
        /// <summary>
        /// Beat offsets in milliseconds, all shifted by the music delay in the constructor.
        /// FeiticeiroOsTresCaminhos has no initializer, so it starts at 0 and fires exactly at that
        /// delay.
        /// </summary>
        int PrincesaPreocupada = 4000;
        int HeroiVaiEmbora = 10455;
        int FeiticeiroOsTresCaminhos;
        int FeiticeiroSeViraEsquerda = 16110;
        int FeiticeiroAndaPoucoPraEsquerda = 16810;
        int FeiticeiroSeViraEmbora = 19610;
        int FimDaCutscene = 23415;
        #endregion

        #region Props
        /// <summary>
        /// Never changed in this class, so the sorcerer always closes 1% of its gap per call.
        /// </summary>
        float _feiticeiroPositionLerpFactor = 0.01f;

        Vector2 _desiredFeiticeiroPosition;
        Princesa _princesa;
        SorcererBoss _feiticeiro;
        Object2D _cameraDummy;
        Vector2 _heroPosition;
        Vector2 _heroPosition2;
        Vector2 _heroPosition3;
        #endregion
        public CutScene103End(Rectangle area, string name)
            : base(area, name)
        {
            // Receives the base channel's playback position in milliseconds.
            var nullPosition = 0u;
            MusicManager.Self.musicBaseChannel.getPosition(out nullPosition, FMOD.TIMEUNIT.MS);
            // Remaining time in the current harmony, made positive and padded by 100. Example:
            // duration 8000, entry 2000 and position 9000 give 8000 - 7000 = 1000, so 1100. At
            // position 11000 the raw -1000 also becomes 1100.
            var currentPosition = (int)(MusicManager.Self.currentHarmony.duration - (nullPosition - MusicManager.Self.currentHarmony.entry_time));
            currentPosition = System.Math.Abs(currentPosition) + 100;
            // When the delay is under the verification offset, the melody is stopped and
            // TryPlayNextEvent is called. The melody of whatever is currentEvent afterwards is
            // then set to that delay.
            if (currentPosition < MusicManager.Self.verificationOffset)
            {
                MusicManager.Self.currentEvent.melodyChannel.stop();
                MusicManager.Self.TryPlayNextEvent();
                MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)currentPosition, FMOD.TIMEUNIT.MS);
            }
            // Every beat moves later by the delay so the script lines up with the music.
            FeiticeiroOsTresCaminhos += currentPosition;
            PrincesaPreocupada += currentPosition;
            HeroiVaiEmbora += currentPosition;
            FeiticeiroSeViraEsquerda += currentPosition;
            FeiticeiroAndaPoucoPraEsquerda += currentPosition;
            FeiticeiroSeViraEmbora += currentPosition;
            FimDaCutscene += currentPosition;
            Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;

            _princesa = Sandbox.Self.GetObjectByName<Princesa>("PrincesaEnd");
            _princesa.TurnRight();
            // Made visible at alpha 1 whatever its earlier state.
            _princesa.visible = true;
            _princesa._animation.alpha = 1;
            var markers = Sandbox.Self.GetObjects<MelneTia.Objects.CustomMarker>();
            _feiticeiro = Sandbox.Self.GetIObjects<MelneTia.Objects.SorcererBoss>().First();
            // First() throws when a named marker is missing; the sorcerer starts at the center of
            // the FeiticeiroPosition marker.
            _feiticeiro.Position = (markers.Where(cm => cm.name == "FeiticeiroPosition").First()).area.Center.ToVector2();
            _feiticeiro.ChangeState("idle", true);
            _feiticeiro.SetHorizontalFlip(SpriteEffects.None);
            // Target equals the start position, so the easing begins at rest.
            _desiredFeiticeiroPosition = _feiticeiro.Position;
            _heroPosition = (markers.Where(cm => cm.name == "HeroiPosition").First()).area.Center.ToVector2();
            _heroPosition2 = (markers.Where(cm => cm.name == "HeroiPosition2").First()).area.Center.ToVector2();
            _heroPosition3 = (markers.Where(cm => cm.name == "HeroiPosition3").First()).area.Center.ToVector2();
            _cameraDummy = new Object2D();
            // Placed before linking so the camera's first target is already the group point.
            PositionCameraDummy();
            Sandbox.Self.cameraManager.linkedObject = _cameraDummy;

            #region Triggers

            AddEvent(() =>
            {
                PositionCameraDummy();
            }, 0, FimDaCutscene);
            // Hero walks to the first marker until HeroiVaiEmbora; after that the next event takes
            // him to the second marker for 5000.
            AddEvent(() =>
            {
                PositionHero(_heroPosition.X, 10, false);
            }, 0, HeroiVaiEmbora);
            AddEvent(() =>
            {
                PositionFeiticeiro();
            }, 0, FimDaCutscene);


            // Target is 30 right of wherever the sorcerer is when this fires.
            AddEvent(() =>
            {
                _desiredFeiticeiroPosition = _feiticeiro.Position + new Vector2(30, 0);
            }, FeiticeiroOsTresCaminhos);

            AddEvent(() =>
            {
                _princesa.ChangeState(Princesa.PrincesaStates.Preocupada);
            }, PrincesaPreocupada);

            AddEvent(() =>
            {
                PositionHero(_heroPosition2.X, 10, false);
            }, HeroiVaiEmbora, HeroiVaiEmbora + 5000);


            // Fires 200 before HeroiVaiEmbora, ending the worried state and turning the princess
            // right before she starts walking at +1200.
            AddEvent(() =>
            {

                _princesa.ChangeState(Princesa.PrincesaStates.Idle);
                _princesa.TurnRight();

            }, HeroiVaiEmbora - 200);
            AddEvent(() =>
            {
                _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL;

            }, HeroiVaiEmbora + 1200);
            AddEvent(MovePrincessToRight, HeroiVaiEmbora + 1200);
            // Each call up to +5000 stops the princess once she is past the second hero marker's
            // X; until then she keeps walking right.
            AddEvent(() =>
            {
                if(_princesa.Position.X > _heroPosition2.X)
                {

                    StopPrincess();
                }

            }, HeroiVaiEmbora + 1200, HeroiVaiEmbora + 5000);



            AddEvent(() =>
            {
                _feiticeiro.SetHorizontalFlip(SpriteEffects.FlipHorizontally);
            }, FeiticeiroSeViraEsquerda);
            AddEvent(() =>
            {
                _desiredFeiticeiroPosition = _feiticeiro.Position + new Vector2(-40, 0);
            }, FeiticeiroAndaPoucoPraEsquerda);
            AddEvent(() =>
            {
                _feiticeiro.SetHorizontalFlip(SpriteEffects.None);
            }, FeiticeiroSeViraEmbora);


            // The sorcerer heads for the third marker's X while keeping its current Y, and from
            // the same moment the hero walks there too.
            AddEvent(() =>
            {
                _desiredFeiticeiroPosition = new Vector2(_heroPosition3.X, _feiticeiro.Position.Y);

            }, FeiticeiroSeViraEmbora + 300);
            AddEvent(() =>
            {
                PositionHero(_heroPosition3.X, 10, false);
            }, FeiticeiroSeViraEmbora +300 , FimDaCutscene);

            #endregion
        }
        public void PositionHero(float finalPositionX, int minDistanceToDestination = 10, bool setRaiva = false)
        {
            float distance = MathHelper.Distance(hero.Position.X, finalPositionX);
            if (distance > minDistanceToDestination)
            {
                KeyAction.Command moveCommand = hero.Position.X > finalPositionX ? KeyAction.Command.LEFT : KeyAction.Command.RIGHT;
                commandList.Add(new CutsceneCommand(moveCommand, 0));
            }
            else
            {
                if (setRaiva)
                {
                    hero.Velocity = Vector2.Zero;
                    hero.ChangeState("cutscene-raiva");
                }
            }
        }
        private void PositionCameraDummy()
        {

            var lerpHeroPrincess = Vector2.Lerp(hero.Position, _princesa.Position, 0.5f);
            _cameraDummy.Position = Vector2.Lerp(lerpHeroPrincess, _feiticeiro.Position, 0.5f);
        }

        private void PositionFeiticeiro()
        {
            _feiticeiro.Position = Vector2.Lerp(_feiticeiro.Position, _desiredFeiticeiroPosition, _feiticeiroPositionLerpFactor);
        }

        private void MovePrincessToLeft()
        {
            _princesa.VirtualHorizontalAnalogicStickX = -1;
        }
        private void MovePrincessToRight()
        {
            _princesa.VirtualHorizontalAnalogicStickX = 1;
        }
        private void StopPrincess()
        {
            _princesa.VirtualHorizontalAnalogicStickX = 0;
        }


        /// <summary>
        /// Hands the camera and control back to the hero; this class never changes the tween
        /// factor, so nothing is restored.
        /// </summary>
        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            hero.ChangeState("idle", true);
            Sandbox.Self.cameraManager.horizontalState = CameraManager.HorizontalState.FORWARD;
            Sandbox.Self.cameraManager.overrideHorizontalState = null;
            Sandbox.Self.cameraManager.linkedObject = hero;
            hero.ChangeState("Idle");
        }
    }
}
