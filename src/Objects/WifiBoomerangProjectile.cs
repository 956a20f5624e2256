/*
 * Fires a spinning projectile that curves back toward the hero and then flies on in a straight
 * line. Each update first checks whether it should stop homing, kills itself if its position has
 * become NaN, moves it, runs the base update and leaves a fading copy of the current frame as a
 * trail. While homing, its direction bends a little toward the target's collision center on each
 * step. After it detaches, it keeps its last direction. Touching a solid object or any tile kills
 * it.
 */
#region

using System;
using MelneTia.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Tilemap;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace MelneTia.Objects
{
    internal class WifiBoomerangProjectile : AnimatedProjectile
    {
        public Vector2 Direction;
        /// <summary>
        /// Step length per update. Direction is lerped component by component and never
        /// renormalized, so while turning its length can drop below 1 and the step shrinks with it.
        /// </summary>
        private float _speed = 7.5f;
        private Object2D _target;
        private bool _attachedToTarget;
        /// <summary>
        /// Fraction of the gap between the current direction and the direction to the target that
        /// is closed on each update.
        /// </summary>
        private float _lerpRate = 0.045f;
        private readonly Hero _hero;
        private bool _hitHero;
        /// <summary>
        /// Distance to the target from the previous update. VerifyDeattachment compares it with the
        /// new distance to tell when the projectile starts moving away.
        /// </summary>
        private float _distanceToTarget;

        public WifiBoomerangProjectile(Vector2 velocity, Hero hero, Vector2 position)
            : base(Loader.LoadTexture("Particles/boomerang-blue-Sheet"), velocity/9f, 3, new Point(12, 12))
        {
            Position = position;
            int width = animation.spriteSheet.Width/4;
            int height = animation.spriteSheet.Height;
            animation.AddAnimationC("fire", width, height, 4, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0);
            animation.SetAnimation("fire", false);
            ignoredTypes.Add(typeof (WiFuriousBoss));
            ignoredTypes.Add(typeof (Enemy));

            Direction = velocity;
            // A zero velocity makes Normalize yield NaN components, so Position becomes NaN, and
            // the NaN check in Update kills the projectile on the following update.
            Direction.Normalize();
            setOrigin(0.4f, 0.5f);

            _hero = hero;
            _target = _hero;
            _attachedToTarget = true;
            spriteLayer = 4;
            agi = 5;
            SoundManager.PlaySceneSoundFX("LDH_CROSSBOW").setVolume(0.55f);
            // Seeds the previous distance so the first detachment check compares against the
            // launch gap.
            _distanceToTarget = Vector2.Distance(_target.Position, Position);
        }

        public override void Update(GameTime gameTime)
        {
            // Runs before movement, so a projectile that detaches this update already moves
            // straight on this same update.
            VerifyDeattachment();
            if (float.IsNaN(Position.X) || float.IsNaN(Position.Y))
            {
                kill = true;
            }
            VerifyMovement();

            base.Update(gameTime);
            GenerateTrail();
        }

        private void VerifyDeattachment()
        {
            if (!_attachedToTarget) return;

            float distance = Vector2.Distance(_target.Position, Position);
            if (_target.kill || _hitHero)
                _attachedToTarget = false;
            // Inside 90 units, a growing distance means the closest pass is over. For example, a
            // gap of 60 on one update and 65 on the next detaches it.
            if (distance < 90 && distance > _distanceToTarget)
            {
                _attachedToTarget = false;
            }
            // Once detached, the early return stops further updates here, so homing can't restart.
            _distanceToTarget = distance;
        }

        public float GtSpeed()
        {
            return _speed;
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject.isSolid)
            {
                kill = true;
            }
            if (otherObject == _target)
            {
                // Read on the next VerifyDeattachment call, which then detaches the projectile.
                _hitHero = true;
            }
            base.OnCollide(otherObject);
        }

        public override void OnCollide(Tile tile)
        {
            kill = true;
        }

        private void VerifyMovement()
        {
            if (!_attachedToTarget) Position += Direction*_speed;
            else
            {
                var vec2 = _target.collisionBounds.Center.ToVector2() - collisionBounds.Center.ToVector2();
                // If both centers coincide, the difference is zero and Normalize gives NaN, which
                // the NaN check in Update catches.
                vec2.Normalize();
                Direction.X = MathHelper.Lerp(Direction.X, vec2.X, _lerpRate);
                Direction.Y = MathHelper.Lerp(Direction.Y, vec2.Y, _lerpRate);
                Position += Direction*_speed;
            }
        }

        public void GenerateTrail()
        {
            if (!Sandbox.Self.drawSprites) return;
            // Skips the trail when sprites are off or the projectile is nearly transparent, so
            // hidden projectiles leave no visible ghost.
            if (!visible || alpha <= 0.1f || !animation.visible || animation.alpha <= 0.1f) return;

            // Copies the current frame's source rectangle and origin so the particle is a still
            // image of this frame. It starts at alpha 0.6 and fades by 0.05.
            var particle = new Particle(animation.spriteSheet, Position + new Vector2(-animation.source.Width/2, -animation.source.Height/2));
            particle.alphaDecay = 0.05f;
            particle.alpha = 0.6f;
            particle.origin = animation.origin;
            particle.sourceRectangle = animation.source;
            Sandbox.Self.particleLayers[4].AddSimpleParticle(particle);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Left empty, so the base detonation does not run for this projectile.
        /// </summary>
        public override void Detonate()
        {
        }
    }
}
