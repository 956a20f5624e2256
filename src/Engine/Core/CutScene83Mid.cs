/*
 * Plays a boss cutscene whose lighting is timed to the music. The constructor measures how much of
 * the current harmony is left and adds that amount to most event times, so they begin when the
 * harmony ends. Scheduled events darken the scene, shake the camera, swap the boss's eye for a
 * separate AlienEyeCut object and flash the ambient light through LightBlink, which schedules its
 * own follow-up events. Update pins the substitute eye to the boss's animated eye point, and that
 * eye draws waveform samples read line by line from a data file. The last events show the boss eye
 * again and flag the substitute for removal.
 */
using MelneTia.Engine;
using MelneTia.Core;
using static MelneTia.Scenes.Sandbox;
using MelneTia.Engine.Tilemap;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using MelneTia.Engine.Core;
using MelneTia.Objects.Particles;
using MelneTia.Engine.Music;
using MelneTia.Objects.GameObjects;
using System.IO;
namespace MelneTia.Engine.Core
{
    class CutScene83Mid : Cutscene
    {
        /// <summary>
        /// Milliseconds left in the current harmony when the cutscene starts; it is added to the
        /// later event times so they line up with the next harmony.
        /// </summary>
        int offset;

        /// <summary>
        /// Color each blink flashes to, and the color left in place after the last event.
        /// </summary>
        Color idealLight;

        AlienBoss alienboss;

        AlienEyeCut cuteye;

        /// <summary>
        /// X the hero walks to: one edge of the HeroPosition marker, chosen once in the
        /// constructor.
        /// </summary>
        float heroPosition;


        public CutScene83Mid(Rectangle area, string name) : base(area, name)
        {
            uint pos;
            MusicManager.Self.musicBaseChannel.getPosition(out pos, FMOD.TIMEUNIT.MS);
            // Position minus entry time is how far playback has got into the harmony, so the
            // result is the time remaining. For example, duration 8000, entry 1000 and position
            // 5000 give 8000 - 4000 = 4000 ms.
            offset = (int)(MusicManager.Self.currentHarmony.duration - (pos - MusicManager.Self.currentHarmony.entry_time));
            heroPosition = GetIdealHeroPosition(Self.GetObjectByName<CustomMarker>("HeroPosition").area);
            idealLight = new Color(190, 130, 190);
            alienboss = Self.GetObjects<AlienBoss>()[0];

            // Shared by the two closures below: the event at 100 ms stores the eye point here and
            // the event at 130 ms reads it, so the store must run first.
            Vector2 eyepos = Vector2.Zero;

            AddEvent(() => { Self.lighting.AmbientColor = new Color(0, 0, 0); }, 0); //Escurece do nada aqui
            AddEvent(() => { alienboss.ChangeState("primeira morte cut_2", true); }, 0);

            AddEvent(() => { Self.cameraManager.ShakeCamera(20, 3f, false, false); Controller.VibrateController(20, 0); }, 0);
            AddEvent(() => { Self.cameraManager.ShakeCamera(60, 2f, false, false); Controller.VibrateController(40, 0); }, 0);
            AddEvent(() => { Self.cameraManager.ShakeCamera(120, 1f, false, false); Controller.VibrateController(120, 0); }, 0);

            // Hides the boss's own eye; the AlienEyeCut added at 130 ms stands in for it until the
            // final event makes it visible again.
            AddEvent(() => { alienboss.eye.visible = false; }, 0);
            AddEvent(() => { eyepos = (Vector2)alienboss.animationS.GetPoint("eye_point"); }, 100);

            AddEvent(() => { cuteye = new AlienEyeCut(eyepos, this); Self.AddObject(cuteye); }, 130);

            // Each run inside this window closes 20% of the gap to 0.6, so 0 becomes 0.12, then
            // 0.216.
            AddEvent(() => { alienboss.lightIntensity = MathHelper.Lerp(alienboss.lightIntensity, 0.6f, 0.2f); }, 1800 + offset, 3300 + offset);


            // Repeated across this window so PositionHero keeps stepping the hero toward the
            // marker edge and, once it is close enough, turns it toward the boss.
            AddEvent(() => { PositionHero(heroPosition, 10); }, 500 + offset, 5000 + offset);
            AddEvent(LightBlink, 1250+ offset);
            AddEvent(() => { Self.lighting.AmbientColor = new Color(10, 10, 10); }, (1250 + offset));
            AddEvent(LightBlink, 1666 + offset);
            AddEvent(LightBlink, 1816 + offset);
            AddEvent(LightBlink, 2333 + offset);
            AddEvent(LightBlink, 2800 + offset);
            AddEvent(LightBlink, 2933 + offset);
            AddEvent(LightBlink, 3033 + offset);
            AddEvent(LightBlink, 3616 + offset);
            AddEvent(LightBlink, 4033 + offset);
            AddEvent(LightBlink, 4183 + offset);
            AddEvent(LightBlink, 4700 + offset);
            AddEvent(LightBlink, 5166 + offset);
            AddEvent(LightBlink, 5616 + offset);
            AddEvent(LightBlink, 5900 + offset);
            AddEvent(LightBlink, 6366 + offset);
            AddEvent(LightBlink, 6766 + offset);
            AddEvent(LightBlink, 7183 + offset);
            AddEvent(LightBlink, 7333 + offset);
            AddEvent(LightBlink, 7850 + offset);
            AddEvent(LightBlink, 8316 + offset);
            AddEvent(LightBlink, 8450 + offset);
            AddEvent(LightBlink, 8550 + offset);
            AddEvent(LightBlink, 9133 + offset);
            AddEvent(LightBlink, 9550 + offset);
            AddEvent(LightBlink, 9700 + offset);
            AddEvent(LightBlink, 10033 + offset);
            AddEvent(LightBlink, 10316 + offset);
            AddEvent(LightBlink, 10783 + offset);
            // Ends the first blink run: the ambient goes fully dark and the boss light goes off
            // until the second run starts at 22068.
            AddEvent(() => { Self.lighting.AmbientColor = new Color(0, 0, 0); }, 11034 + offset);

            AddEvent(() => { alienboss.lightIntensity = 0; }, 11034 + offset);


            AddEvent(() => { Self.lighting.AmbientColor = new Color(15, 10, 10); }, 22068 + offset);
            AddEvent(() => { Self.lighting.AmbientColor = new Color(15, 10, 10); }, 22068+ offset);

            AddEvent(() => { alienboss.lightIntensity = MathHelper.Lerp(alienboss.lightIntensity, 0.6f, 0.2f); }, 22068 + offset, 26468 + offset);


            // Changes the boss state at the same moment the second light ramp and blink run begin.
            AddEvent(() => { alienboss.ChangeState("introdução_forma 3", true); }, 22068 + offset);

            AddEvent(LightBlink, 23318+ offset);
            AddEvent(() => { Self.lighting.AmbientColor = new Color(10, 10, 10); }, (1250 + offset));
            AddEvent(LightBlink, 23734 + offset);
            AddEvent(LightBlink, 23884 + offset);
            AddEvent(LightBlink, 24401 + offset);
            AddEvent(LightBlink, 24868 + offset);
            AddEvent(LightBlink, 25001 + offset);
            AddEvent(LightBlink, 25101 + offset);
            AddEvent(LightBlink, 25684 + offset);
            AddEvent(LightBlink, 26101 + offset);
            AddEvent(LightBlink, 26251 + offset);
            AddEvent(LightBlink, 26768 + offset);
            AddEvent(LightBlink, 27234 + offset);
            AddEvent(LightBlink, 27684 + offset);
            AddEvent(LightBlink, 27968 + offset);
            AddEvent(LightBlink, 28434 + offset);
            AddEvent(LightBlink, 28834 + offset);
            AddEvent(LightBlink, 29251 + offset);
            AddEvent(LightBlink, 29401 + offset);
            AddEvent(LightBlink, 29918 + offset);
            AddEvent(LightBlink, 30384 + offset);
            AddEvent(LightBlink, 30518 + offset);
            AddEvent(LightBlink, 30618 + offset);
            AddEvent(LightBlink, 31201 + offset);
            AddEvent(LightBlink, 31618 + offset);
            AddEvent(LightBlink, 31768 + offset);
            AddEvent(LightBlink, 32101 + offset);
            AddEvent(LightBlink, 32384 + offset);
            AddEvent(LightBlink, 32851 + offset);
            AddEvent(LightBlink, 32951 + offset);
            AddEvent(LightBlink, 33051 + offset);
            AddEvent(LightBlink, 33068 + offset);
            // Final state: the ideal light stays on, the real eye returns and the substitute eye
            // is flagged for removal.
            AddEvent(() => { Self.lighting.AmbientColor = idealLight; }, 33102 + offset);
            AddEvent(() => { alienboss.eye.visible = true; cuteye.kill = true; }, 33102 + offset);
        }

        /// <summary>
        /// Returns whichever marker edge is nearer the hero's X, and the right edge on a tie. For
        /// area 100..300 with the hero at 180, the distances are 80 and 120, so 100 is returned.
        /// </summary>
        private float GetIdealHeroPosition(Rectangle area)
        {
            if(MathHelper.Distance(hero.Position.X, area.Left) < MathHelper.Distance(hero.Position.X, area.Right))
            {
                return area.Left;
            }
            else
            {
                return area.Right;
            }
        }

        public void PositionHero(float finalPositionX, int minDistanceToDestination = 10)
        {
            float distToFinal = MathHelper.Distance(hero.Position.X, finalPositionX);
            // Outside the tolerance, each call queues one direction command. For a hero at 150 and
            // a target of 100, 50 > 10, so LEFT is queued.
            if (distToFinal > minDistanceToDestination)
            {
                var cmd = hero.Position.X > finalPositionX ? KeyAction.Command.LEFT : KeyAction.Command.RIGHT;
                commandList.Add(new CutsceneCommand(cmd, 0));
            }
            else
            {
                // Inside the tolerance, the sprite is mirrored when the hero stands to the right
                // of the boss and left unmirrored otherwise.
                hero.animation.flip = hero.Position.X > alienboss.Position.X ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            }
        }

        /// <summary>
        /// Schedules a 20 ms flash starting at the current cutscene time: ideal light now, then the
        /// dim 10,10,10 color. It reads cutsceneTime when it runs, so the constructor can schedule
        /// it at fixed times and each call adds its own pair of events.
        /// </summary>
        private void LightBlink()
        {
            AddEvent(() => { Self.lighting.AmbientColor = idealLight; }, (int)cutsceneTime.TotalMilliseconds);
            AddEvent(() => { Self.lighting.AmbientColor = new Color(10, 10, 10); }, (int)cutsceneTime.TotalMilliseconds + 20);
        }

        public override void Update(GameTime gameTime)
        {
            // Runs before base.Update so the eye follows this frame's eye point; a null point
            // keeps the previous position.
            if(cuteye != null)
            {
                Vector2? point = alienboss.animationS.GetPoint("eye_point");
                if (point != null)
                    cuteye.initialPos = point.Value;
            }
            base.Update(gameTime);
        }
       

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
        }


        private class AlienEyeCut : Object2D
        {

            /// <summary>
            /// Written every frame by the cutscene's Update and copied into Position in this
            /// object's Update.
            /// </summary>
            public Vector2 initialPos;
            public Vector2? overrideTarget;

            Texture2D synchText;

            StreamReader stream;

            Cutscene cut;

            float medFrequency;

            float olhoAlpha = 1;
            public AlienEyeCut(Vector2 initialPos, Cutscene cut) : base(Loader.LoadTexture("Enemies/bossAlien/eye_cut", Loader.ContentGroup.LEVEL))
            {
                synchText = Loader.LoadTexture("Enemies/bossAlien/synch", Loader.ContentGroup.LEVEL);
                // Opened once for each eye; every Draw that gets past the music check consumes one
                // line.
                stream = new StreamReader("Content/wavedata.data");
                this.cut = cut;
                this.initialPos = initialPos;
                spriteLayer = 1;
                lowPriority = true;
                overrideTarget = null;
            }

            public override void Update(GameTime gameTime)
            {
                Position = initialPos;

                base.Update(gameTime);

            }

            public override void CalculateCollisionBounds()
            {

            }

            public override void Draw(SpriteBatch spriteBatch)
            {
                base.Draw(spriteBatch);

                // While no music event is current, no waveform is drawn and no line is consumed.
                if (MusicManager.Self.currentEvent == null) return;

                string[] read;

                // At end of file ReadLine returns null and Split throws, so the catch substitutes
                // 44 zero samples, which draw as a flat line.
                try { read = stream.ReadLine().Split(' '); }
                catch { read = new string[44]; for (int i = 0; i < 44; i++) read[i] = "0"; }


                // Sample i is drawn at (i, value * 30) relative to Position shifted by (-22, -4).
                // Sample 3 with value 0.5 lands at Position + (-19, 11). Entries that fail to
                // parse are skipped.
                Vector2 offset = Position;
                offset.X -= 22;
                offset.Y -= 4;
                for (int i = 0; i < read.Length; i++)
                {
                    float val2;
                    if (float.TryParse(read[i], out val2))
                        spriteBatch.Draw(synchText, new Vector2(i, val2 * 30) + offset, Color.White * olhoAlpha);
                }
            }
        }
    }
}
