/*
 * Feather projectile fired in fans by the bird, using a red texture in the enraged phase. A
 * positive delay keeps it frozen, undrawn and without a collision box for that many updates.
 * Detonate starts a fade of 0.1 alpha per update, about ten updates. During the fade the feather
 * stops and no longer hits the hero or the shield.
 */
using MelneTia.Engine.Core.Particles;
using MelneTia.Objects.Projectiles;
using MelneTia.src;
using static MelneTia.HeroGame;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using MelneTia.Scenes;
using MelneTia.Core.Utils;

namespace MelneTia.Objects.Enemies
{
    class Feather : Projectile
    {
        private bool isDead;
        public int delay;

        public Feather(Vector2 velocity, bool red)
            : base(velocity, 3, Loader.LoadTexture("Enemies/bossEagle/feather" + (red ? "_red" : ""), Loader.ContentGroup.LEVEL), new Point(2, 2))
        {
            this.setOrigin(0.1f, 0.5f);
        }

        public override void CalculateCollisionBounds()
        {
            if(delay <= 0)
                base.CalculateCollisionBounds();
        }

        public override void Update(GameTime gameTime)
        {
            // The fade runs before the delay check, so it continues even while delay is still
            // counting down.
            if (isDead)
            {
                alpha -= 0.1f;
                this.velocity = Vector2.Zero;
            }

            if (alpha <= 0)
                kill = true;

            if (this.delay > 0)
            {
                delay--;
                return;
            }

            base.Update(gameTime);
        }

        public override void Detonate()
        {
            this.isDead = true;
        }

        
        public override void OnCollideHero(Hero hero)
        {
            if (this.isDead)
                return;

            base.OnCollideHero(hero);
        }

        public override void OnCollideShield(Hero hero)
        {
            if (this.isDead)
                return;

            base.OnCollideShield(hero);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (this.delay > 0)
                return;

            // Rotation freezes once dead, because the velocity is zeroed and its angle would snap
            // to 0. Adding π turns the sprite to face opposite the raw velocity angle.
            if (!this.isDead)
                this._rotation = (float)(Math.Atan2(velocity.Y, velocity.X) + Math.PI);

            base.Draw(spriteBatch);
        }
    }
}
