/*
 * A spider enemy run by named states. It idles until the hero is within 1200 units, then walks on
 * the floor or crawls along the ceiling. A ceiling spider drops on a web line when the hero comes
 * within 240 units, and it walks once it lands. A walking spider leaps at a hero within 150 units
 * whenever its cooldown is clear. Every hit knocks it back into a hurt state, or into a dying
 * state that ends in a DeathAnimation. Update fades the web line and counts down the cooldown
 * before handing off to the base update.
 */
namespace MelneTia.Objects.Enemies
{
    using MelneTia.Core;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Scenes;

    internal class Spider : Enemy
    {
        /// <summary>
        /// ceilingSpider chooses the crawl mode the spider enters from idle. pyramidSpider only
        /// shrinks the collision box used while it crawls on the ceiling.
        /// </summary>
        public Spider(bool ceilingSpider, bool pyramidSpider) : base(null, new Animation(Loader.LoadTexture("Enemies/spider", Loader.ContentGroup.LEVEL)))
        {
            this.ceilingSpider = ceilingSpider;
            pyrSpider     = pyramidSpider;
            animation.AddAnimationC("idle", 40, 40, 1, 32, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
            animation.AddAnimationC("walk", 40, 40, 4, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            animation.AddAnimationC("walkCeiling", 40, 40, 4, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 30, null);
            animation.AddAnimationC("web", 40, 40, 4, 6, Animation.LoopType.InfiniteLoop, 0, 40, 0, 20, null);
            animation.AddAnimationC("prepareAttack", 40, 40, 1, 90, Animation.LoopType.FixedLastFrame, 0, 80, 0, 0, delegate
            {
            });
            animation.AddAnimationC("attack", 40, 40, 1, 60, Animation.LoopType.FixedLastFrame, 40, 80, 0, 0, null);
            animation.AddAnimationC("hurt", 40, 40, 1, 45, Animation.LoopType.FixedLastFrame, 40, 80, 0, 0, null);
            animation.AddAnimationC("dying", 40, 40, 4, 6, Animation.LoopType.FixedLastFrame, 0, 120, 0, 0, null);
            AddState("idle", UpdateIdle);
            AddState("walk", UpdateWalk);
            AddState("walkCeiling", UpdateWalkCeiling);
            AddState("web", UpdateWeb);
            AddState("prepareAttack", UpdatePrepAttack);
            AddState("attack", UpdateAttack);
            AddState("hurt", UpdateHurt);
            AddState("dying", UpdateDying);
            ChangeState("idle", true);
            SoundManager.CreateSound("Aranha ataque", "Content/Sound/Level 3/Aranha ataque.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Aranha morte", "Content/Sound/Level 3/Porta morte.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            // The spider starts with 3 HP, and Hurt subtracts each accepted hit from it.
            HP = 3;
        }

        public override void Update(GameTime gameTime)
        {
            // Once the spider leaves the web state, the web line's alpha drops by 0.1 per update,
            // so a full line fades out in about 10 updates.
            if (currentState.name != "web" && webAlpha > 0f)
            {
                webAlpha -= 0.1f;
            }
            // The cooldown counts down one per update. UpdateAttack sets it to 180 on landing, so
            // leaps are at least 180 updates apart.
            if (attackCooldown > 0)
            {
                attackCooldown--;
            }
            base.Update(gameTime);
        }

        private void UpdateIdle()
        {
            // Gravity stays off for a waiting ceiling spider so that it stays up instead of
            // falling before it has seen the hero.
            ApplyGravity = !ceilingSpider;
            if (Vector2.Distance(Position, Sandbox.Self.hero.Position) < 1200f)
            {
                ChangeState(ceilingSpider ? "walkCeiling" : "walk", true);
            }
        }

        private void UpdateWalkCeiling()
        {
            ApplyGravity = false;
            // A small upward speed keeps the spider pressed against the ceiling while gravity is
            // off.
            Velocity.Y = -0.1f;
            if (left)
            {
                Velocity.X = -0.75f;
                // The vertical flip draws the spider upside down. Moving right adds the horizontal
                // flip as well.
                animation.flip = SpriteEffects.FlipVertically;
            }
            else
            {
                Velocity.X = 0.75f;
                animation.flip = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
            }
            // The spider turns around when the point 4 units above its leading top corner is not
            // solid, which means the ceiling has ended. It also turns when the point 2 units ahead
            // at mid-height is solid, which means a wall.
            if (left)
            {
                if (!Sandbox.Self.PointCast(new Point(collisionBounds.Left, collisionBounds.Top - 4)))
                {
                    left = false;
                }
                if (Sandbox.Self.PointCast(new Point(collisionBounds.Left - 2, collisionBounds.Center.Y)))
                {
                    left = false;
                }
            }
            else
            {
                if (!Sandbox.Self.PointCast(new Point(collisionBounds.Right, collisionBounds.Top - 4)))
                {
                    left = true;
                }
                if (Sandbox.Self.PointCast(new Point(collisionBounds.Right + 2, collisionBounds.Center.Y)))
                {
                    left = true;
                }
            }
            // Within 240 units of the hero, the spider stops and records its current centre as the
            // web's anchor, which Draw uses as the line's fixed end.
            if (Vector2.Distance(Sandbox.Self.hero.Position, Position) < 240f)
            {
                ChangeState("web", true);
                Velocity    = Vector2.Zero;
                webStartPoint = collisionBounds.Center.ToVector2();
                webAlpha      = 1f;
            }
        }

        private void UpdateWeb()
        {
            animation.flip = SpriteEffects.None;
            ApplyGravity   = false;
            // With gravity off, the drop moves Position directly by 1 unit per update. The spider
            // walks with gravity on once it touches ground.
            Position.Y    += 1f;
            if (OnGround)
            {
                ChangeState("walk", true);
                ApplyGravity = true;
            }
        }

        private void UpdateWalk()
        {
            ApplyGravity = true;
            if (left)
            {
                Velocity.X        = -0.5f;
                animation.flip = SpriteEffects.None;
            }
            else
            {
                Velocity.X        = 0.5f;
                animation.flip = SpriteEffects.FlipHorizontally;
            }
            if (left)
            {
                // Ledge and wall checks run only when neither the bottom centre nor the point just
                // ahead and below is on a slope, so slopes are never taken for edges. Inside, the
                // spider turns if there is no ground 10 units below its leading bottom corner, or
                // if a wall is 2 units ahead at mid-height.
                if (!Sandbox.Self.PointCastSlope(new Point(collisionBounds.Center.X, collisionBounds.Bottom)) && !Sandbox.Self.PointCastSlope(new Point(collisionBounds.Left - 4, collisionBounds.Bottom - 2)))
                {
                    if (!Sandbox.Self.PointCast(new Point(collisionBounds.Left, collisionBounds.Bottom + 10)))
                    {
                        left = false;
                    }
                    if (Sandbox.Self.PointCast(new Point(collisionBounds.Left - 2, collisionBounds.Center.Y)))
                    {
                        left = false;
                    }
                }
            }
            else if (!Sandbox.Self.PointCastSlope(new Point(collisionBounds.Center.X, collisionBounds.Bottom)) && !Sandbox.Self.PointCastSlope(new Point(collisionBounds.Right + 4, collisionBounds.Bottom - 2)))
            {
                if (!Sandbox.Self.PointCast(new Point(collisionBounds.Right, collisionBounds.Bottom + 10)))
                {
                    left = true;
                }
                if (Sandbox.Self.PointCast(new Point(collisionBounds.Right + 2, collisionBounds.Center.Y)))
                {
                    left = true;
                }
            }
            // To prepare a leap, the spider faces the hero (the horizontal flip means facing
            // right, as in walking right) and enters prepareAttack. The leap direction is read
            // from that flip later.
            if (attackCooldown <= 0 && Vector2.Distance(Sandbox.Self.hero.Position, Position) < 150f)
            {
                if (Sandbox.Self.hero.Position.X > Position.X)
                {
                    animation.flip = SpriteEffects.FlipHorizontally;
                }
                else
                {
                    animation.flip = SpriteEffects.None;
                }
                ChangeState("prepareAttack", true);
            }
        }

        private void UpdatePrepAttack()
        {
            Velocity.X = 0f;
            // When the prepare animation finishes, the spider leaps up at speed 4 and sideways at
            // speed 3 toward the way it faces. For example, flipped horizontally gives a velocity
            // of (3, -4).
            if (animation.currentAnimation.isFinished)
            {
                Velocity.Y = -4f;
                Velocity.X = (animation.flip == SpriteEffects.FlipHorizontally ? 3 : -3);
                ChangeState("attack", true);
                SoundManager.PlaySceneSoundFX("Aranha ataque", false);
            }
        }

        private void UpdateAttack()
        {
            if (OnGround)
            {
                // On landing, the spider keeps walking the way it leapt, halts its sideways
                // motion, and starts the 180-update cooldown.
                left = (Velocity.X < 0f);
                Velocity.X = 0f;
                ChangeState("walk", true);
                attackCooldown = 180;
            }
        }

        private void UpdateDying()
        {
            // The body slides until it lands, and it is removed only after the dying animation
            // finishes. A DeathAnimation replaces it at its position.
            if (OnGround)
            {
                Velocity.X = 0f;
            }
            ApplyGravity = true;
            if (animation.currentAnimation.isFinished)
            {
                kill = true;
                Sandbox.Self.AddObject(new DeathAnimation(Position, 0.5f, false));
            }
        }

        private void UpdateHurt()
        {
            ApplyGravity = true;
            if (OnGround)
            {
                Velocity.X = 0f;
            }
            // Hurt ends only on the ground with HP left. A spider with no HP left stays in its
            // current state here.
            if (OnGround && HP > 0)
            {
                ChangeState("walk", true);
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            // During the hurt state, touching the spider neither harms the hero nor reaches the
            // base collision handling.
            if (currentState.name == "hurt")
            {
                return;
            }
            if (otherObject is Hero)
            {
                DamageHero(2, otherObject as Hero);
            }
            // Contact with the hero deals 2 damage before the base handling runs.
            base.OnCollide(otherObject);
        }

        public override bool Hurt(int damage, int invulTime = 0)
        {
            // This local holds the hero's bounds and hides the field. The spider's own box is read
            // through this.collisionBounds below.
            Rectangle collisionBounds = Sandbox.Self.hero.collisionBounds;
            if (invulTime == 0)
            {
                // The default invulTime of 0 is replaced with the hurt animation's duration, so
                // the spider cannot be hit again while it recoils.
                invulTime = animation.animationList["hurt"].animationDuration;
            }
            // A hit is refused and false returned while invulnerability is running or the spider
            // is dying.
            if (this.invulTime == 0 && currentState.name != "dying")
            {
                this.invulTime = invulTime;
                // Every accepted hit plays the same sound and tints the spider for 10 updates,
                // whether or not the hit kills it.
                HP -= damage;
                SoundManager.PlaySceneSoundFX("Aranha morte", false);
                tintTimer = 10;
                // A non-fatal hit knocks the spider away from the hero's centre, 1 sideways and 3
                // upward. If it is already hurt, it only loses HP and gains invulnerability, with
                // no new knockback.
                if (HP > 0 && currentState.name != "hurt")
                {
                    ChangeState("hurt", true);
                    if (collisionBounds.Center.X > this.collisionBounds.Center.X)
                    {
                        Velocity.X = -1f;
                        Velocity.Y = -3f;
                    }
                    else
                    {
                        Velocity.X = 1f;
                        Velocity.Y = -3f;
                    }
                }
                else if (HP <= 0 && currentState.name != "dying")
                {
                    ChangeState("dying", true);
                    if (collisionBounds.Center.X > this.collisionBounds.Center.X)
                    {
                        Velocity.X = -1f;
                        Velocity.Y = -3f;
                    }
                    else
                    {
                        Velocity.X = 1f;
                        Velocity.Y = -3f;
                    }
                }
                return true;
            }
            return false;
        }

        public override void CalculateCollisionBounds()
        {
            // The box depends on state. Crawling on the ceiling gives a 16 by 24 box starting at
            // Position.Y, or 16 by 12 starting 10 lower for a pyramid spider. Webbing gives 14 by
            // 16 from 10 below Position, and every other state gives 14 by 16 from 4 below.
            if (currentState.name == "walkCeiling")
            {
                if (pyrSpider)
                {
                    collisionBounds = new Rectangle(Position.intX() - 9, Position.intY() + 10, 16, 12);
                    return;
                }
                collisionBounds = new Rectangle(Position.intX() - 9, Position.intY(), 16, 24);
                return;
            }
            else
            {
                if (currentState.name == "web")
                {
                    collisionBounds = new Rectangle(Position.intX() - 8, Position.intY() + 10, 14, 16);
                    return;
                }
                collisionBounds = new Rectangle(Position.intX() - 8, Position.intY() + 4, 14, 16);
                return;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The web line runs from the spider's centre to the anchor, both while dropping and
            // while it fades afterwards.
            if (currentState.name == "web" || webAlpha > 0f)
            {
                LineBatch.DrawLine(spriteBatch, Color.White * webAlpha, collisionBounds.Center.ToVector2(), webStartPoint);
            }
            base.Draw(spriteBatch);
        }

        /// <summary>
        /// ceilingSpider is set once in the constructor and decides whether idle leads to ceiling
        /// crawling and whether gravity stays off while idle.
        /// </summary>
        private bool ceilingSpider;

        /// <summary>
        /// left is the walking direction, shared by both walk states and set from the leap
        /// direction on landing. It starts false, so a spider first moves right.
        /// </summary>
        private bool left;

        /// <summary>
        /// webStartPoint is the fixed upper end of the web line, captured when the drop begins.
        /// </summary>
        private Vector2 webStartPoint;

        /// <summary>
        /// webAlpha is the web line's opacity, set to 1 when the drop starts and faded in Update.
        /// </summary>
        private float webAlpha;

        /// <summary>
        /// attackCooldown is the number of updates left before the spider may leap again.
        /// </summary>
        private int attackCooldown;

        /// <summary>
        /// pyrSpider only selects the shorter ceiling collision box.
        /// </summary>
        private bool pyrSpider;
    }
}
