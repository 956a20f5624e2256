/*
 * Ice projectile that calls Freeze on any IFreezable object it touches and plays an ice-breaking
 * sound when it detonates on screen. A spawner can set ignoreTimer to let it pass through solids
 * for that many Update calls. After that, solid collision switches back on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Projectiles
{
    internal class Iceball : AnimatedProjectile
    {
        public int ignoreTimer;//ignora colisões com sólidos se for maior que zero

        public Iceball(Vector2 velocity, int damage, Texture2D texture, Point size)
            : base(texture, velocity, damage, size)
        {
            animation.AddAnimationC("default", 36, 24, 7, 6, Core.Animation.LoopType.InfiniteLoop);
            animation.SetAnimation("default");
            // Moving right keeps the sprite unflipped, while zero or negative X speed mirrors it.
            animation.flip = velocity.X > 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
            offset = animation.flip == SpriteEffects.FlipHorizontally ? new Point(0, 0) : new Point(0, 0);
            SoundManager.CreateSound("Gelo quebrando", "Content/Sound/Level 6/Gelo quebrando.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void Update(GameTime gameTime)
        {
            // The flag is read before the decrement, so the timer value equals the number of
            // ignored updates. For example, 2 ignores solids in two updates and collides from the
            // third.
            collidesWithSolid = ignoreTimer <= 0;
            if (ignoreTimer > 0)
            {
                ignoreTimer--;
            }
            base.Update(gameTime);
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Freeze is applied first. The base collision handling then runs for every object,
            // freezable or not.
            if (otherObject is IFreezable)
                (otherObject as IFreezable).Freeze();
            base.OnCollide(otherObject);
        }

        public override void Detonate()
        {
            if (onScreen)
            {
                // The sound only plays while the iceball is on screen, but the base detonation
                // always runs.
                SoundManager.PlaySceneSoundFX("Gelo quebrando", false).setVolume(0.34f);
            }
            base.Detonate();
        }
    }
}
