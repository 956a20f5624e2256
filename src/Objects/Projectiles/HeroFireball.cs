/*
 * A hero-fired projectile that flies in its "fire" animation and slows and fades after about 50
 * updates. Hitting a burnable, enemy or solid object damages enemies and starts a one-shot "boom",
 * whose end removes it. Burnable objects are burned before damage is considered. A point light
 * follows it 8 px above its position while lighting is enabled.
 */
using System;
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
using static MelneTia.Scenes.Sandbox;

namespace MelneTia.Objects.Projectiles
{
	internal class HeroFireball : AnimatedProjectile, ILightSource
	{
        int counter = 0;
        public int damage;
        private bool soundPlayed;

        PointLight light = new PointLight();

        /// <summary>
        /// Size is passed as 12x6, but the height is raised to 15 below.
        /// </summary>
        public HeroFireball(Vector2 velocity, int damage, Texture2D texture = null) : base(texture ?? Loader.LoadTexture("Particles/fireball", Loader.ContentGroup.LEVEL),velocity, damage, new Point(12,6))
	    {
            ignoredTypes.Add(typeof(Hero));
            animation.AddAnimationC("fire", 47, 35, 7, 2, Animation.LoopType.InfiniteLoop);
            // Both one-shot animations call killObject when they end, so the projectile lives
            // until its boom or fade finishes.
            animation.AddAnimationC("boom", 64, 64, 7, 2, Animation.LoopType.LoopOnce, frameCoordY: 70, onFinishAnimation: killObject);
            animation.AddAnimationC("dissipando", 47, 35, 6, 2, Animation.LoopType.LoopOnce, frameCoordY: 36, onFinishAnimation: killObject);
            animation.SetAnimation("fire", false);
            lowPriority = true;
            spriteLayer = 3;
            
            size.Y = 15;
            this.damage = damage;
        }

        public void killObject()
        {
            kill = true;
        }

        public override void CalculateCollisionBounds()
        {
            // Centered on Position plus offset, with integer halving: for 12x15 it spans X-6 to
            // X+6 and Y-7 to Y+8.
            collisionBounds = new Rectangle((int)(offset.X + Position.X - (size.X / 2)),
                                            (int)(offset.Y + Position.Y - size.Y / 2),
                                            size.X, size.Y);
        }

        public override void Update(GameTime gameTime)
        {
            // The counter is compared before incrementing, so the fade starts on the 52nd update.
            // While fading, velocity shrinks 14% per frame toward zero.
            if (counter++ > 50 && animation.currentAnimation.name == "fire")
            {
                animation.SetAnimation("dissipando", false);
            }

            if (animation.currentAnimation.name == "dissipando")
            {
                velocity = Vector2.Lerp(velocity, Vector2.Zero, .14f);
            }

            UpdateLight();
            base.Update(gameTime);
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Once detonating or fading, the fireball passes through everything.
            if (animation.currentAnimation.name != "fire")
                return;

            if (otherObject is IBurnable)
            {
                (otherObject as IBurnable).Burn(this);
            }

            if (kill) // A flag já pode ter sido setada pelo IBurnable 
                return;

            if (otherObject is IBurnable || otherObject is Enemy || otherObject.isSolid)
            {
                var type = otherObject.GetType();

                // Ignored types (Hero here) and their subclasses are skipped, though Burn has
                // already run on burnable ones.
                if (ignoredTypes.Contains(type))
                    return;

                foreach (var ignored_type in ignoredTypes)
                {
                    if (type.IsSubclassOf(ignored_type))
                    {
                        return;
                    }
                }

                // Enemies take damage scaled by the hero's damageDealtFactor and truncated.
                // Burnable enemies reporting burn immunity to this fireball take none.
                if (otherObject is Enemy)
                {
                    if (otherObject is IBurnable)
                    {
                        if (!(otherObject as IBurnable).GetBurnHurtImmunity(this))
                            (otherObject as Enemy).Hurt((int)(damage * Self.hero.damageDealtFactor), collisionBounds, 20);
                    }

                    else
                    {
                        (otherObject as Enemy).Hurt((int)(damage * Self.hero.damageDealtFactor), collisionBounds, 20);
                    }
                }

                // These three types are hit without stopping the fireball.
                if (!(otherObject is Torch || otherObject is Zombie || otherObject is WiFuriousBoss))
                {
                    Detonate();
                }
            }
        }

	    public override void Draw(SpriteBatch spriteBatch)
	    {
            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(
                    collisionBounds, Color.Blue);
            }



            base.Draw(spriteBatch);
        }

        public override void Detonate()
        {
            animation.SetAnimation("boom", false);
            velocity = Vector2.Zero;

            // The impact sound plays only on the first detonation.
            if (!soundPlayed)
            {
                soundPlayed = true;
                SoundManager.PlaySound("RedSnake_fireball", false, ChannelGroupManager.SceneFX).setVolume(.4f);
            }
        }

        /// <summary>
        /// Resets every light setting on each call and returns the same PointLight instance.
        /// </summary>
        public Light GetLight()
        {
            light.Color = Color.FromNonPremultiplied(225, 200, 180, 255);
            light.Intensity = 1f;
            light.SetScale = 160f;
            light.Enabled = true;
            light.Position = new Vector2(Position.X, Position.Y - 8);
            light.ShadowType = Self.shadowtype;
            return light;
        }

        public void UpdateLight()
        {
            if (!Self.EnableLighting)
                return;

            light.Position = new Vector2(Position.X, Position.Y - 8);
        }
    }
}
