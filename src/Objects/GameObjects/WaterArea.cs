/*
 * Invisible water region. It marks dynamic objects whose center lies inside it as being in water,
 * and lets the hero run its own water check first. While the camera is within 2000 units on X, it
 * randomly emits bubble particles on the background layer at a rate that grows with the area's
 * width.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Scenes;
using MelneTia.Objects.Events;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using MelneTia.Objects.Projectiles;
using MelneTia.Objects.Bosses;
using MelneTia.Objects.Particles;
using Particle = MelneTia.Engine.Core.Particles.Particle;

namespace MelneTia.Objects.GameObjects
{
    public class WaterArea : Object2D
    {
        /// <summary>
        /// Fixed rectangle that CalculateCollisionBounds copies into collisionBounds.
        /// </summary>
        protected Rectangle Area;

        public WaterArea(Rectangle area) : base(null)
        {
            this.Area = area;
            this.isSolid = false;
            this.isGround = false;
            this.isHookable = false;
            this.collidesWithSolid = false;
            // Collisions with these trigger and area types, and with other water areas, are
            // skipped.
            this.ignoreCollisionWith.Add(typeof(KillTrigger));
            this.ignoreCollisionWith.Add(typeof(HurtArea));
            this.ignoreCollisionWith.Add(typeof(Vortex));
            this.ignoreCollisionWith.Add(typeof(MusicNote));
            this.ignoreCollisionWith.Add(typeof(ChangeLighting));
            this.ignoreCollisionWith.Add(typeof(WaterCurrent));
            this.ignoreCollisionWith.Add(typeof(WaterArea));
        }

        public override void CalculateCollisionBounds()
        {
            this.collisionBounds = this.Area;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Bubbles are spawned only when the camera is within 2000 units horizontally of
            // Position.
            float dist = MathHelper.Distance((Sandbox.Self.camera.position.X), (this.Position.X));
            if (dist < 2000)
            {
                // The chance per update scales with width. If NextFloat returns values from 0 to
                // 1, a 400-wide area spawns bubbles with probability 0.00005 * 400 = 0.02, about
                // once per 50 updates.
                if (RNG.NextFloat() < 0.00005f * (Area.Width))
                {
                    WaterBubbles bubbles = new WaterBubbles(this, 3);
                    Sandbox.Self.particleLayers[(int)Particle.Layers.Background].AddSimpleParticle(bubbles);
                }
            }
        }

        /// <summary>
        /// The area draws nothing; only its bubbles are visible.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            
            
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Only objects whose collision-box center lies inside the area count, so an object
            // merely touching the edge is not in water.
            if ((otherObject is DynamicObject) && this.collisionBounds.Contains(otherObject.collisionBounds.Center))
            {
                DynamicObject otherDObject = otherObject as DynamicObject;
                if (otherObject is Hero)
                    (otherObject as Hero).VerifyOnWater();
                otherDObject.OnWater = true;
            }
        }


    }
}
