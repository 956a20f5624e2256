/*
 * Invisible solid block that fires a horizontal iceball from its centre on a fixed timer. It can
 * be set to fire only while the whole block is in view.
 */
using MelneTia.Scenes;
using MelneTia.Objects.Projectiles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace MelneTia.Objects.GameObjects
{
    class IceTurret : Object2D
    {
        private bool left;
        private bool onScreen;
        private int interval, counter; 

        public IceTurret(bool left, bool onScreen, float interval, Rectangle area) : base(null)
        {
            // The interval is given in seconds and converted to ticks at 60 per second, so 1.5
            // gives 90. A value of zero or less fires on every update.
            this.interval = (int)(60*interval);
            this.left = left;
            this.onScreen = onScreen;
            this.collisionBounds = area;
            
            this.isSolid = true;
        }

        public override void Update(GameTime gameTime)
        {
            counter++;
            if(counter >= interval)
            {
                SpawnProjectile();
                counter = 0;
            }

            base.Update(gameTime);
        }

        private void SpawnProjectile()
        {
            // With onScreen set, a shot is skipped rather than delayed unless the camera fully
            // contains the block, and the timer still resets.
            if (onScreen && !Sandbox.Self.camera.GetCameraBounds().Contains(collisionBounds))
            {
                return;
            }
            
            Iceball proj = new Iceball(new Vector2(left ? -3 : 3, 0), 2, Loader.LoadTexture("Enemies/Projectiles/iceball", Loader.ContentGroup.LEVEL), new Point(16, 8));

            // The ball ignores turrets and solids so it can leave the block it spawns inside.
            proj.ignoredTypes.Add(typeof(IceTurret));
            proj.Position = collisionBounds.Center.ToVector2();
            proj.collidesWithSolid = false;
            proj.ignoreTimer = 10;
            Sandbox.Self.AddObject(proj);
        }

        /// <summary>
        /// Left empty so the area given to the constructor stays the collision box.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
        }
    }
}
