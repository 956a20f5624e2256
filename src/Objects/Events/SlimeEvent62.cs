/*
 * Spawns a single special poison glob while the hero stands in an area. The glob appears at a
 * fixed position and is named "SlimeEspecial". The name check keeps at most one such glob alive at
 * a time, and a new one appears only after the previous one is gone.
 */
using MelneTia.Objects.Particles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace MelneTia.Objects.Events
{
    class SlimeEvent62 : EventTrigger
    {
        private Rectangle area;

        public SlimeEvent62(Rectangle rect) : base(rect, true, "", true)
        {
            area = rect;
            this.collidesWithSolid = false;
            ignoresCollision = true;
        }

        /// <summary>
        /// Left empty, so the base initialization does not run for this trigger.
        /// </summary>
        public override void Initialize()
        {
        }

        public override void Update(GameTime gameTime)
        {
            if (!area.Intersects(Sandbox.Self.hero.collisionBounds))
                return;

            // Any object with this name, of any type, blocks a new spawn.
            var glob = Sandbox.Self.GetObjectsByName<Object2D>("SlimeEspecial");
            if (glob.Count() > 0 )
                return;

            PoisonGlob p = new PoisonGlob(Vector2.Zero, true) { Position = new Vector2(912, 1952), name = "SlimeEspecial" };
            Sandbox.Self.AddObject(p);

            // Reached only on the update that spawns a glob, so the base update runs only then.
            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (HeroGame.DrawDebug)
            {
                // Outlines the bounds in green when debug drawing is on.
                spriteBatch.DrawRectangle(this.collisionBounds, Color.Green);
            }

            base.Draw(spriteBatch);
        }
    }
}
