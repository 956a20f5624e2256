/*
 * Runs a hovering boss enemy as a named-state machine, with most transitions driven by Spriter
 * animation finish callbacks. ChangeState plays the animation with the same name as the state. The
 * drone eases to its start point, then tracks the hero horizontally at its base height. Within 32
 * px it drops under gravity, shakes the camera, waits on the ground and rises back before tracking
 * again. Each Update applies contact damage, checks sword and fireball hits against the
 * animation's "hurt" rectangles, and switches to the death states once HP reaches zero.
 */
using System;
using System.Collections.Generic;
using MelneTia;
using MelneTia.Engine.Core;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using OldSpriterImplementation.Monogame;
using static MelneTia.Scenes.Sandbox;

namespace MelneTia.Objects.Bosses
{
	internal class HammerDroneBoss : Enemy
	{
        /// <summary>
        /// Besides drawing, this animator supplies the "hurt" and "collision_bounds" rectangles.
        /// Draw and CalculateCollisionBounds set its CharLocation to Position, which places those
        /// rectangles.
        /// </summary>
        private ShadedAnimator animation;

        private int shotType = 0;

        private bool hasShot;
        private bool introFinished = false;
        private bool rest = false;

        private bool goingUp = false;

        /// <summary>
        /// Point the drone steps toward while idle: the constructor's point during the intro,
        /// afterwards the hero's X at basePosition's height.
        /// </summary>
        private Vector2 targetPosition;
        /// <summary>
        /// Hover height the drone climbs back to after each slam.
        /// </summary>
        private Vector2 basePosition;

        private readonly EffectParameter _tintEffectColor;

        private List<Effect> effectList = new List<Effect>();
        /// <summary>
        /// Reused buffer for the "hurt" rectangles, so per-frame lookups don't allocate. Loops use
        /// the count GetRectangles returns, not the array length.
        /// </summary>
        private Rectangle[] _hurtBoundsRects = new Rectangle[2]; 

        public HammerDroneBoss(Vector2 targetPos) : base(null, null)
        {
            HP = 140;
            this.animation = new ShadedAnimator("Content/Enemies/bossAlien/drones/hammer drone/drone.scml",
                "Enemies/bossAlien/drones/hammer drone", 0);

            _tintEffectColor = ShaderManager.tintEffect.Parameters["tintColor"];

            // Each state name doubles as an animation name. States with an empty delegate only
            // wait for their animation's finish callback to move on.
            AddState("idle", UpdateIdle);
            AddState("ataque_prep", delegate() { });
            AddState("ataque_caindo", UpdateFalling);
            AddState("ataque_atingindo", delegate() { });
            AddState("chao_idle", UpdateGroundIdle);
            AddState("morte", UpdateDeath);
            AddState("explodindo", delegate() { });

            // The attack chains through callbacks: ataque_prep to ataque_caindo, ataque_atingindo
            // to chao_idle to idle, and morte to explodindo. The end of explodindo kills the
            // object and makes it invisible.
            this.animation.AddFinishCallback("idle", OnFinishIdle);
            this.animation.AddFinishCallback("ataque_prep", OnFinishPrep);
            this.animation.AddFinishCallback("ataque_atingindo", OnFinishHitGround);
            this.animation.AddFinishCallback("chao_idle", OnFinishGroundIdle);
            this.animation.AddFinishCallback("morte", OnFinishDeath);
            this.animation.AddFinishCallback("explodindo", delegate()
            {
                kill = true;
                this.animation.Alpha = 0f;
            });

            targetPosition = targetPos;
            basePosition = targetPos;

            // Gravity stays off while hovering; only UpdateFalling and UpdateDeath turn it on.
            ApplyGravity = false;

            collidesWithSolid = true;
            ChangeState("idle");
        }

        public override void Update(GameTime gameTime)
        {
            VerifyHurtHero();
            VerifyHurt();

            // The name check keeps ChangeState("morte") from being called again every frame while
            // the drone is dying.
            if (HP <= 0 && currentState.name != "morte" && currentState.name != "explodindo")
            {
                ChangeState("morte");
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Contact damage: every hurt rectangle overlapping the hero's collision bounds calls
        /// Hero.Hurt for 2. Overlapping both rectangles calls it twice in one frame.
        /// </summary>
        private void VerifyHurtHero()
        {
            int rectCount = this.animation.GetRectangles("hurt", this._hurtBoundsRects);
            for (int i = 0; i < rectCount; i++)
            {
                Rectangle bounds = this._hurtBoundsRects[i];
                if (bounds.Intersects(Self.hero.collisionBounds))
                {
                    Self.hero.Hurt(2, bounds);
                }
            }
        }

        #region StateMachine

        /// <summary>
        /// The intro moves 1.25 px per frame toward the spawn target until within 2 px. After that
        /// the drone either rises back to basePosition.Y or follows the hero's X, starting
        /// ataque_prep once within 32 px horizontally. Example: with the hero at X 300, a drone at
        /// 260 keeps following; at 270 the gap is 30, so the attack starts.
        /// </summary>
        private void UpdateIdle()
        {
            if (!introFinished)
            {
                Position = Position.StepTowards(targetPosition, 1.25f);

                if (Vector2.Distance(Position, targetPosition) < 2f)
                {
                    introFinished = true;
                }

                return;
            }

            if (goingUp)
            {
                Position.Y = Position.Y.StepTowards(basePosition.Y, 1.25f);

                if (MathHelper.Distance(Position.Y , basePosition.Y) < 2f)
                {
                    goingUp = false;
                }
            }

            else
            {
                this.targetPosition = new Vector2(Self.hero.Position.X, basePosition.Y);
                Position = Position.StepTowards(targetPosition, 1.25f);

                if (MathHelper.Distance(Position.X, Self.hero.Position.X) < 32f)
                {
                    ChangeState("ataque_prep");
                }
            }
        }

        private void OnFinishIdle()
        {
        }

        private void OnFinishPrep()
        {
            ChangeState("ataque_caindo");
        }

        /// <summary>
        /// Gravity is re-enabled each frame until landing. On the ground, velocity is zeroed and
        /// gravity turned off so the drone stays put during the impact animation.
        /// </summary>
        private void UpdateFalling()
        {
            ApplyGravity = true;

            if (OnGround)
            {
                Velocity = Vector2.Zero;
                ApplyGravity = false;
                ChangeState("ataque_atingindo");
                Self.cameraManager.ShakeCamera(40, 3);
            }
        }

        private void OnFinishHitGround()
        {
            ChangeState("chao_idle");
        }

        private void UpdateGroundIdle()
        {
        }

        /// <summary>
        /// goingUp makes UpdateIdle climb straight back to hover height before tracking the hero
        /// again.
        /// </summary>
        private void OnFinishGroundIdle()
        {
            ChangeState("idle");
            ApplyGravity = false;
            goingUp = true;
        }

        /// <summary>
        /// Lets the dying drone fall, then zeroes its vertical speed and holds gravity off once it
        /// lands.
        /// </summary>
        private void UpdateDeath()
        {
            this.ApplyGravity = !this.OnGround;
            if (this.OnGround)
            {
                this.Velocity.Y = 0f;
            }
        }

        private void OnFinishDeath()
        {
            ChangeState("explodindo");
        }

        #endregion

        /// <summary>
        /// Sets NoDrop before base.OnDestroy and spawns three energy and three health drops at
        /// random points inside the collision bounds. Each drop gets an X speed between -1.5 and
        /// 1.5 and a Y speed between -2.5 and -1.5, which is upward in screen coordinates.
        /// </summary>
        public override void OnDestroy()
        {
            NoDrop = true;

            Self.AddObject(new EnergyDrop {Position = RNG.NextVector2(collisionBounds), Velocity = RNG.NextVector2(-1.5f, 1.5f, -2.5f, -1.5f)});
            Self.AddObject(new EnergyDrop {Position = RNG.NextVector2(collisionBounds), Velocity = RNG.NextVector2(-1.5f, 1.5f, -2.5f, -1.5f)});
            Self.AddObject(new EnergyDrop {Position = RNG.NextVector2(collisionBounds), Velocity = RNG.NextVector2(-1.5f, 1.5f, -2.5f, -1.5f)});
            Self.AddObject(new HealthDrop { Position = RNG.NextVector2(collisionBounds), Velocity = RNG.NextVector2(-1.5f, 1.5f, -2.5f, -1.5f) });
            Self.AddObject(new HealthDrop { Position = RNG.NextVector2(collisionBounds), Velocity = RNG.NextVector2(-1.5f, 1.5f, -2.5f, -1.5f) });
            Self.AddObject(new HealthDrop { Position = RNG.NextVector2(collisionBounds), Velocity = RNG.NextVector2(-1.5f, 1.5f, -2.5f, -1.5f) });

            base.OnDestroy();
        }

        /// <summary>
        /// Each state also plays the animation of the same name unless changeAnimation is false.
        /// </summary>
        public override void ChangeState(string state, bool changeAnimation = true)
        {
            this.currentState = this.states[state];
            if (changeAnimation)
            {
                this.animation.Play(state);
            }
            this.stateChanged = true;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            this.animation.CharLocation = Position;
            this.animation.CharLocation.X = this.animation.CharLocation.intX();

            this.effectList.Clear();

            // While tintTimer is positive (3 after a hit), the drone is drawn through the tint
            // shader in white.
            if (this.tintTimer > 0)
            {
                this._tintEffectColor.SetValue(Color.White.ToVector4());
                this.effectList.Add(ShaderManager.tintEffect);
            }

            this.animation.Draw(this.effectList, (float)HeroGame.GameTime.ElapsedGameTime.TotalMilliseconds, spriteBatch);
        }

        public override void CalculateCollisionBounds()
        {
            // Places the animator first so the Spriter box matches the current position. Without a
            // "collision_bounds" box it falls back to a 16x16 box built from Position.
            this.animation.CharLocation = Position;
            Rectangle? spriterBounds = this.animation.GetRectangle("collision_bounds");
            if (spriterBounds.HasValue)
            {
                collisionBounds = spriterBounds.Value;
                return;
            }

            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 16, 16).CenterOnTopLeft();
        }

        /// <summary>
        /// Takes at most one hit per frame, and none while invulnerable or already dead. Damage
        /// uses 0.66 of the hero's damageDealtFactor, truncated: with a factor of 1, a sword hit
        /// deals (int)2.64 = 2 and a fireball (int)6.6 = 6. Each hit sets 10 frames of invulTime
        /// and 3 of tint.
        /// </summary>
        private void VerifyHurt()
        {
            if (invulTime <= 0 && HP > 0)
            {
                int rectCount = this.animation.GetRectangles("hurt", this._hurtBoundsRects);
                for (int i = 0; i < rectCount; i++)
                {
                    Rectangle bounds = this._hurtBoundsRects[i];

                    float damageFactor = Self.hero.damageDealtFactor*0.66f;

                    foreach (Rectangle sword in Self.hero.swordBounds)
                    {
                        if (sword.Intersects(bounds))
                        {
                            HP -= (int) (4 * damageFactor);
                            invulTime = 10;
                            tintTimer = 3;
                            return;
                        }
                    }

                    foreach (HeroFireball heroFireball in Self.GetObjects<HeroFireball>())
                    {
                        if (heroFireball.collisionBounds.Intersects(bounds))
                        {
                            heroFireball.Detonate();
                            HP -= (int) (10*damageFactor);
                            invulTime = 10;
                            tintTimer = 3;
                            return;
                        }
                    }
                }
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Boomerangs ignore damageDealtFactor and deal a flat 3. A boomerang already listing
            // this drone in TargetsHit goes straight to base.OnCollide.
            if (otherObject is BoomerangProjectile &&
                !(otherObject as BoomerangProjectile).TargetsHit.Contains(this))
            {
                // During invulnerability this returns before base.OnCollide as well.
                if (invulTime > 0)
                {
                    return;
                }

                HP -= 3;
                invulTime = 10;
                tintTimer = 3;
            }

            base.OnCollide(otherObject);
        }
    }
}
