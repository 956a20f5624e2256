/*
 * Plays the reunion cutscene with the hero and the princess named Princesita, timed against a
 * music-derived offset as in the other scenes. Past checkpoint 1 it ends immediately. Otherwise it
 * reads the music position, may restart the melody on the next event, and shifts all stage times.
 * It then queues princess turns, speed changes and virtual stick moves, plus hero commands.
 * PositionHero walks the hero toward the princess, dashing now and then over long distances, and
 * defends once close. The princess is removed after the last beat, and OnCutsceneEnd restores
 * gravity and the idle state.
 */
using MelneTia.Core;
using MelneTia.Engine.Music;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using Command = MelneTia.Core.KeyAction.Command;

namespace MelneTia.Engine.Core
{
    class CutScene102Reecontro : Cutscene
    {
        /// <summary>
        /// Stage times in milliseconds, each shifted by the music offset in the constructor. The
        /// first starts at 0, so it lands on the offset.
        /// </summary>
        int HeroiCaminhaParaPrincesa;
        int PrincesaCaminhaProHeroi = 6000;
        int PrincesaSeViraPreocupada = 11294;
        int PrincesaSeViraNovamente = 18294;
        int PrincesaPraDireitaEPreocupada = 22588;
        int PrincesaViraProHeroi = 28588;
        int PrincesaPasseRapido = 33882;
        int HeroiPassinhoSurpreso = 37482;
        int HeroiApatico = 39882;
        int FimDaCutscene = 42882;


        /// <summary>
        /// Countdown between dashes in PositionHero. It starts at 30, and after a dash it resets to
        /// 20.
        /// </summary>
        private int _dashTimer = 30;

        private Princesa _princesa;

        public CutScene102Reecontro(Rectangle area, string name) : base(area, name)
        {
            if (Sandbox.Self.checkPoint > 1) {
                cutSceneEnded = true;
                return;
            }

            _princesa = Sandbox.Self.GetObjectByName<Princesa>("Princesita");

            uint music_pos = 0;
            MusicManager.Self.musicBaseChannel.getPosition(out music_pos, FMOD.TIMEUNIT.MS);

            // Same remaining-harmony computation as in the barrier scene: duration minus time
            // played since entry, then Abs plus 100.
            int timeForReleaseChannel = (int)(MusicManager.Self.currentHarmony.duration - (music_pos - MusicManager.Self.currentHarmony.entry_time));
            timeForReleaseChannel = Math.Abs(timeForReleaseChannel) + 100;

            if (timeForReleaseChannel < MusicManager.Self.verificationOffset)
            {
                MusicManager.Self.currentEvent.melodyChannel.stop();
                MusicManager.Self.TryPlayNextEvent();
                MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)timeForReleaseChannel, FMOD.TIMEUNIT.MS);
            }

            _princesa.TurnLeft();

            HeroiCaminhaParaPrincesa += timeForReleaseChannel;
            PrincesaCaminhaProHeroi += timeForReleaseChannel;
            PrincesaSeViraPreocupada += timeForReleaseChannel;
            PrincesaSeViraNovamente += timeForReleaseChannel;
            PrincesaPraDireitaEPreocupada += timeForReleaseChannel;
            PrincesaViraProHeroi += timeForReleaseChannel;
            PrincesaPasseRapido += timeForReleaseChannel;
            HeroiPassinhoSurpreso += timeForReleaseChannel;
            HeroiApatico += timeForReleaseChannel;
            FimDaCutscene += timeForReleaseChannel;

            commandList.Add(new CutsceneCommand(Command.RIGHT, 0, 400));

            // For 5000 ms the hero is steered toward a point 180 pixels left of the princess's
            // current X.
            AddEvent(() => {
                PositionHero(_princesa.Position.X - 180, false, 10);
            }, HeroiCaminhaParaPrincesa, HeroiCaminhaParaPrincesa + 5000);



            AddEvent(() => {
                _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL;
                _princesa.TurnLeft();
            }, PrincesaCaminhaProHeroi);
            AddEvent(MovePrincessToLeft, PrincesaCaminhaProHeroi);
            AddEvent(StopPrincess, PrincesaCaminhaProHeroi + 400);

            AddEvent(() => {
                _princesa.TurnRight();
            }, PrincesaSeViraPreocupada);

            // A 200 ms RIGHT press, starting 1000 ms before the princess turns again.
            commandList.Add(new CutsceneCommand(Command.RIGHT, PrincesaSeViraNovamente-1000, PrincesaSeViraNovamente-800));

            AddEvent(() => {
                _princesa.TurnLeft();
            }, PrincesaSeViraNovamente);

            AddEvent(() => {
                _princesa.SpeedMode = Princesa.PrincesaSpeeds.SLOW;
                _princesa.TurnRight();

            }, PrincesaPraDireitaEPreocupada);
            AddEvent(MovePrincessToRight, PrincesaPraDireitaEPreocupada);
            AddEvent(StopPrincess, PrincesaPraDireitaEPreocupada + 800);

            AddEvent(() => {
                _princesa.TurnLeft();
            }, PrincesaViraProHeroi);

            AddEvent(() => {
                _princesa.SpeedMode = Princesa.PrincesaSpeeds.FAST;
                _princesa.TurnLeft();
            }, PrincesaPasseRapido);
            AddEvent(MovePrincessToLeft, PrincesaPasseRapido);
            AddEvent(StopPrincess, PrincesaPasseRapido + 200);

            AddEvent(() => {
                _princesa.SpeedMode = Princesa.PrincesaSpeeds.FAST;
                _princesa.TurnRight();
            }, PrincesaPasseRapido + 400);
            // The princess turns right at PrincesaPasseRapido + 400, but she only starts moving
            // right at HeroiPassinhoSurpreso + 400, which is 3600 ms later with the default times.
            AddEvent(MovePrincessToRight, HeroiPassinhoSurpreso + 400);

            commandList.Add(new CutsceneCommand(Command.RIGHT, HeroiPassinhoSurpreso, HeroiPassinhoSurpreso + 400));

            AddEvent(() => {
                // Negative Y velocity, which is upward in screen coordinates, right after the
                // RIGHT press ends.
                hero.Velocity.Y = -2f;
            }, HeroiPassinhoSurpreso + 420);

            AddEvent(() => {
                hero.ChangeState("cutscene-apatico");
            }, HeroiApatico + 420);

            AddEvent(() => {
                hero.ChangeState("idle");
            }, FimDaCutscene + 420);

            AddEvent(() => {
                // The princess object is removed 80 ms after the hero goes idle.
                _princesa.kill = true;
            }, FimDaCutscene + 500);

        }

        /// <summary>
        /// Each call queues at most one move toward finalPositionX, plus an optional dash. With the
        /// hero at X 100 and a target at X 400, it queues RIGHT. Once the hero is within
        /// minDistanceToDestination, he stops, faces unflipped and queues DEFEND.
        /// </summary>
        public void PositionHero(float finalPositionX, bool allowDash, int minDistanceToDestination = 10)
        {
            float distanceToDestination = MathHelper.Distance(hero.Position.X, finalPositionX);

            if (distanceToDestination > minDistanceToDestination)
            {
                Command direction = hero.Position.X > finalPositionX ? Command.LEFT : Command.RIGHT;
                commandList.Add(new CutsceneCommand(direction, 0));

                // The && skips the decrement unless the distance is over 120. The first dash
                // therefore comes on the 31st far-away call, and later ones on every 21st.
                if (distanceToDestination > 120 && (_dashTimer--) <= 0)
                {
                    _dashTimer = 20;
                    commandList.Add(new CutsceneCommand(Command.DASH, 0));
                }
            }
            else
            {
                hero.Velocity = Vector2.Zero;
                hero.animation.flip = SpriteEffects.None;
                commandList.Add(new CutsceneCommand(Command.DEFEND, 0));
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
        /// Gravity comes back on and the hero is put in the idle state.
        /// </summary>
        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            hero.ChangeState("idle");
        }
       
    }
}
