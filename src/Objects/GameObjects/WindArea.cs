/*
 * Implements a rectangular wind zone that pushes the hero and blows leaves from its bottom edge.
 * All zones share one looping wind channel: each zone fades it up while the camera overlaps it. A
 * static check that runs once per frame fades the channel out when no zone is on screen, and
 * PostUpdate clears that check's flag for the next frame. The first zone to initialise gathers the
 * list of zones, and Terminate clears it so it can be collected again.
 */
#region

using System;
using System.Collections.Generic;
using MelneTia.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

#endregion

namespace MelneTia.Objects.GameObjects
{
    public class WindLeafParticle : Particle
    {
        public WindLeafParticle(Texture2D tex, Vector2 position) : base(tex, position){}

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Opacity follows ln(alpha) + 1.5 instead of alpha: 1.5 at alpha 1, about 0.8 at 0.5
            // and 0 near 0.22. Leaves therefore stay bright for most of their life and then fade
            // quickly.
            spriteBatch.Draw(texture, position, sourceRectangle, color*(float) (Math.Log(alpha) + 1.5), angle, origin, scale, spriteEffect, 0f);
        }
    }


    internal class WindArea : Object2D
    {
        public AreaParticleGenerator<WindLeafParticle> leafBlower;
        public Vector2 windSpeed;
        public static FMOD.Channel windChannel;
        public static FMOD.Channel heroiNoVentoChannel;

        public WindArea(Rectangle area, float windSpeedX, float windSpeedY) : base(null)
        {
            // The area is the collision box itself; CalculateCollisionBounds is empty, so the box
            // is never recomputed.
            collisionBounds = area;
            windSpeed = new Vector2(windSpeedX, windSpeedY);
            // The leaf strip runs across the full width, from 16 px above the area's bottom to 32
            // px below it.
            var generatorBounds = new Rectangle(area.Left, area.Bottom - 16, area.Width, 48);

            leafBlower = new AreaParticleGenerator<WindLeafParticle>(generatorBounds, new List<Texture2D>
                                                                                          {
                                                                                              Loader.LoadTexture("Particles/leaf1", Loader.ContentGroup.LEVEL),
                                                                                              Loader.LoadTexture("Particles/leaf2", Loader.ContentGroup.LEVEL),
                                                                                          })
                                              {
                                                  // Leaf speeds are 10 to 12 times the wind speed,
                                                  // widened by 0.5 at each end. For example,
                                                  // windSpeedX 0.3 gives 2.5 to 4.1.
                                                  initialXSpeed = new Vector2(windSpeedX*10f - 0.5f, windSpeedX*12f + 0.5f),
                                                  initialYSpeed = new Vector2(windSpeedY*10f - 0.5f, windSpeedY*12f + 0.5f),
                                                  alphaDecayVariation = new Vector2(0.008f, 0.009f),
                                                  particleLayer = 4,
                                                  initialAngle = new Vector2(0, 360),
                                                  rotationVariation = new Vector2(-1, 1),
                                                  spawnInterval = 32,
                                                  particlesPerCycle = 1,
                                                  followCamera = false
                                              };
            SoundManager.CreateSound("Vento", "Content/Sound/Level 5/Vento.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            SoundManager.CreateSound("Heroi no vento", "Content/Sound/Level 5/Heroi no vento.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            // The static channel is created once for all zones and stays silent until a zone fades
            // it in.
            if (!windChannel.hasHandle())
            {
                windChannel = SoundManager.PlaySceneSoundFX("Vento", false);
                windChannel.setVolume(0);
            }
        }


        public override void Initialize()
        {

            if (windAreas == null)
            {
                // Only the first zone to initialise fills the shared list.
                windAreas = Sandbox.Self.GetObjects<WindArea>();
            }
            base.Initialize();
        }

        ~WindArea()
        {
            // Finalising any zone stops the channel that all zones share.
            if (windChannel.hasHandle())
            {
                windChannel.stop();
                windChannel.clearHandle();
            }
        }

        public override void CalculateCollisionBounds()
        {
            
        }
        public override void Update(GameTime gameTime)
        {
            Rectangle cameraBounds = Sandbox.Self.camera.GetCameraBounds();
            // A stopped sound is restarted silently, so the fades always have a channel to act on.
            if (SoundManager.ChannellStopped(windChannel))
            {
                windChannel = SoundManager.PlaySceneSoundFX("Vento", false);
                windChannel.setVolume(0);
            }

            // While the camera overlaps this zone, the volume climbs toward 0.7 by 0.02 per
            // update, taking 35 updates from silence. Leaves spawn only during that time.
            if (cameraBounds.Intersects(collisionBounds)&& windChannel.hasHandle())
            {
                float v = 0; 
                windChannel.getVolume(out v);
                v = v.StepTowards(0.7f, 0.02f);
                windChannel.setVolume(v);
                leafBlower.Update(gameTime);
            }
            ControlVolume(cameraBounds);
            base.Update(gameTime);
        }


        static List<WindArea> windAreas;
        static bool ControledVolumeThisFrame;
        static void ControlVolume(Rectangle camera)
        {
            // The flag lets only the first zone updated each frame run the fade-out, and it relies
            // on PostUpdate resetting it after all updates.
            if (ControledVolumeThisFrame) { return; }
            int c = windAreas.Count;
            bool onScreen = false;
            for(int i = 0; i < c; i++)
            { 
                if(windAreas[i].onScreen)
                { onScreen = true; break; }            
            }
            if(onScreen==false && windChannel.hasHandle())
            {
                float v = 0;
                windChannel.getVolume(out v);
                // Fading out is much slower than fading in: from 0.7 it takes 700 updates.
                v = v.StepTowards(0, 0.001f);
                windChannel.setVolume(v);
            }
            ControledVolumeThisFrame = true;
        }
        public override void PostUpdate()
        {
            ControledVolumeThisFrame = false;
            base.PostUpdate();
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is Hero)
            {
                // Wind is added to the hero's velocity on every collision, and the result is
                // clamped to ±6 across and ±4 vertically. Vertical speed is sampled before and
                // after the push.
                float a = (otherObject as Hero).Velocity.Y;
                (otherObject as DynamicObject).Velocity += windSpeed;
                (otherObject as DynamicObject).Velocity = Vector2.Clamp((otherObject as DynamicObject).Velocity, -(new Vector2(6,4)), new Vector2(6, 4));
                float b = (otherObject as DynamicObject).Velocity.Y;
                // The gust sound plays when the push turns a downward fall (positive Y) into
                // upward motion and the previous gust has finished.
                if(a>0 && b<0 && SoundManager.ChannellStopped(heroiNoVentoChannel))
                {
                    heroiNoVentoChannel = SoundManager.PlaySceneSoundFX("Heroi no vento");
                    heroiNoVentoChannel.setVolume(0.55f);
                }
            }
            base.OnCollide(otherObject);
        }

        public static void Terminate()
        {
            // Clearing the list lets the next scene's first Initialize collect its own zones.
            windAreas = null;
        }

    }
}
