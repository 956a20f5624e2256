/*
 * A fixed lethal region. Each DynamicObject that enters spawns a pair of LavaSplash objects at the
 * surface. A Hero or a non-burnable Enemy takes 2000 damage, and anything IBurnable is told to
 * Burn. collidingObjects remembers objects already inside, so splashes fire once per entry, and
 * Update forgets an object once its bounds leave the area. All lava areas share one background
 * channel: the first area updated each frame raises its volume if any area is on screen and fades
 * it otherwise. PostUpdate clears that per-frame flag.
 */
using System.Collections.Generic;
using System.Linq;
using MelneTia.Core;
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MelneTia.Objects.GameObjects
{
    class LavaArea : Object2D
    {
        /// <summary>
        /// Objects currently inside, so that staying in the lava does not spawn new splashes every
        /// frame.
        /// </summary>
        List<DynamicObject> collidingObjects = new List<DynamicObject>();

        public Rectangle area;
        static List<LavaArea> lavaAreas;
        static FMOD.Channel lavaChannel;

        public LavaArea(Rectangle area)
            : base(null)
        {
            this.area = area;
            collidesWithSolid = false;
            isSolid = false;
            // CalculateCollisionBounds does nothing, so these bounds stay fixed at the area.
            collisionBounds = area;

            SoundManager.CreateSound("Lava bg", "Content/Sound/Level 3/Lava bg.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            // Only the first area that finds no live channel starts the shared sound, muted.
            if (!lavaChannel.hasHandle())
            {
                lavaChannel = SoundManager.PlaySceneSoundFX("Lava bg", false);
                lavaChannel.setVolume(0);
            }
        }

        public override void Initialize()
        {
            if (lavaAreas == null)
            {
                // Shared by every area and cleared by Terminate, so ControlVolume relies on
                // Initialize having run first.
                lavaAreas = Scenes.Sandbox.Self.GetObjects<LavaArea>();
            }
            base.Initialize();
        }

        ~LavaArea()
        {
            if (lavaChannel.hasHandle())
            {
                lavaChannel.stop();
                lavaChannel.clearHandle();
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            ControlVolume();

            // The list is walked backward so RemoveAt does not skip the entry after a removed one.
            for (int i = collidingObjects.Count - 1; i >= 0; i--)
            {
                if (!collidingObjects[i].collisionBounds.Intersects(area))
                {
                    collidingObjects.RemoveAt(i);
                    continue;
                }
            }

            ignoreCollisionWith.Add(typeof(LavaArea));
            ignoreCollisionWith.Add(typeof(InvisibleWall));
        }

        private static void ControlVolume()
        {
            if(ControledVolumeThisFrame)
                return;

            // The sound does not loop, so once it ends it is replayed muted and the volume below
            // picks it up again.
            if (SoundManager.ChannellStopped(lavaChannel))
            {
                lavaChannel = SoundManager.PlaySceneSoundFX("Lava bg", false);
                lavaChannel.setVolume(0);
            }

            int count = lavaAreas.Count;
            bool active = false;
            for (int i = 0; i < count; i++)
            {
                if (lavaAreas[i].onScreen)
                {
                    active = true;
                    break;
                }
            }

            if (active && lavaChannel.hasHandle())
            {
                float volume = 0;
                lavaChannel.getVolume(out volume);
                // The sound rises by 0.1 per frame and reaches 0.85 in about 9 frames. It falls by
                // only 0.001 per frame, so dropping from 0.85 to silence takes about 850 frames.
                volume = volume.StepTowards(0.85f, 0.1f);
                lavaChannel.setVolume(volume);
            }
            else if (lavaChannel.hasHandle())
            {
                float volume = 0;
                lavaChannel.getVolume(out volume);
                volume = volume.StepTowards(0, 0.001f);
                lavaChannel.setVolume(volume);
            }

            ControledVolumeThisFrame = true;
        }

        private static bool ControledVolumeThisFrame = false;
        public override void PostUpdate()
        {
            ControledVolumeThisFrame = false;
            base.PostUpdate();
        }

        public override void CalculateCollisionBounds()
        {
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is DynamicObject && !collidingObjects.Contains(otherObject))
            {
                collidingObjects.Add(otherObject as DynamicObject);
                // One splash appears 16 pixels beyond each side of the object, on the lava's top
                // edge. The right-hand one is mirrored.
                Sandbox.Self.AddObject(new LavaSplash(new Vector2(otherObject.collisionBounds.Left - 16, area.Top), false));
                Sandbox.Self.AddObject(new LavaSplash(new Vector2(otherObject.collisionBounds.Right + 16, area.Top), true));
            }
            if (otherObject is Hero)
            {
                (otherObject as Hero).Hurt(2000, collisionBounds, false, true, 1, "", false, false);
            }
            // Burnable enemies skip the damage and are handled by Burn below.
            if (otherObject is Enemy && !(otherObject is IBurnable))
            {
                (otherObject as Enemy).Hurt(2000, 0);
            }
            if (otherObject is IBurnable)
            {
                (otherObject as IBurnable).Burn(null);
            }
        }

        public static void Terminate()
        {
            lavaAreas = null;
        }
    }
}
