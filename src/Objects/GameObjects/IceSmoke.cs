/*
 * Drifting smoke puff that fades, grows and spins on each update while easing its speed, and while
 * still dense it hurts the hero and freezes freezable objects it touches. It flags itself for
 * removal once its alpha reaches zero.
 */
using MelneTia.Scenes;
using MelneTia.Objects.Projectiles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class IceSmoke : Object2D
    {
        private Vector2 velocity;

        private float rotVar;

        private bool horizontal;

        public IceSmoke(Vector2 velocity, Vector2 position, bool horizontal) : base(Loader.LoadTexture("Particles/smoke"+RNG.NextInt(1,3)))
        {
            // Fixed spin per update, chosen once so each puff turns at its own rate.
            rotVar = RNG.NextFloat(-2f, 2f);
            this.velocity = velocity;
            Position = position;
            ScaleX = ScaleY = 0.2f;
            spriteLayer = 2;

            this.horizontal = horizontal;
        }

        public override void Update(GameTime gameTime)
        {
            Position += velocity;

            alpha -= 0.01f;
            // Starting at 0.2 and growing 0.015 per update, the scale stops after about 87
            // updates, once it has passed 1.5.
            if(ScaleY < 1.5f) { ScaleY = ScaleX += 0.015f; }
            Rotation += rotVar;

            // Horizontal puffs ease toward a speed of 1 in either direction at 0.04 per update, so
            // a push of 3 slows to 1 after 50 updates. Vertical puffs only slow a downward speed
            // above 1.
            if (horizontal && velocity.X > 1)
                velocity.X -= 0.04f;
            if (horizontal && velocity.X < -1)
                velocity.X += 0.04f;

            if (!horizontal && velocity.Y > 1)
                velocity.Y -= 0.04f;

            if(alpha <= 0)
            {
                kill = true;
            }

            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle((Position.intX())-4, (Position.intY())-4,8,8);
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Thin smoke, with alpha under 0.4, does nothing on contact.
            if(alpha < 0.4f) { return; }
            if(otherObject is Hero)
            {
                (otherObject as Hero).Hurt(2, collisionBounds);
            }
            if (otherObject is IFreezable)
            {
                (otherObject as IFreezable).Freeze();
            }
            base.OnCollide(otherObject);
        }
    }
}
