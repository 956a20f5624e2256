/*
 * A ground enemy that patrols back and forth, turns around at ledges and walls, and lunges at the
 * hero when close. The constructor registers four states (run, flip, attack, hurt), each driven by
 * its own Update method, and facing is kept only in animation.flip. Hurt applies damage and
 * knockback and moves the wolf into the hurt state. UpdateHurt then either sends it back to run on
 * landing or, once HP is gone, spawns a death animation and sets kill. OnCollide damages the hero
 * on touch, with more damage while lunging.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Scenes;

namespace MelneTia.Objects.Enemies
{
    class Wolf : Enemy
    {
        /// <summary>
        /// Ticks before another lunge may start; set to 120 after each lunge and counted down only
        /// while in the run state.
        /// </summary>
        int attackDelayTimer;
        /// <summary>
        /// Ticks spent standing after the attack animation ends; back to run once it passes 6, so 7
        /// ticks.
        /// </summary>
        int attackRecoveryTimer;
        bool _eventEnemy;

        /// <summary>
        /// The unflipped sprite faces left, so SpriteEffects.None means left and FlipHorizontally
        /// means right.
        /// </summary>
        bool left
        {
            get { return animation.flip != SpriteEffects.FlipHorizontally; }
            set { if (value) animation.flip = SpriteEffects.None; else animation.flip = SpriteEffects.FlipHorizontally; }
        }

        public Wolf(bool eventEnemy = false) : base(null, new Animation(Loader.LoadTexture("Enemies/wolf", Loader.ContentGroup.LEVEL)))
        {
            // Only run loops; flip, attack and hurt hold their last frame, so their isFinished
            // flag can end those states.
            animation.AddAnimationC("run", 96, 60, 7, 6, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("flip", 96, 60, 1, 18, Animation.LoopType.FixedLastFrame, 672);
            animation.AddAnimationC("attack", 96, 60, 6, 6, Animation.LoopType.FixedLastFrame, 0, 60);
            animation.AddAnimationC("hurt", 96, 60, 1, 30, Animation.LoopType.FixedLastFrame, 0, 120);

            AddState("run", UpdateRun);
            AddState("flip", UpdateFlip);
            AddState("attack", UpdateAttack);
            AddState("hurt", UpdateHurt);

            ChangeState("run", true);
            _eventEnemy = eventEnemy;

            SoundManager.CreateSound("Lobo ataque", "Content/Sound/Level 6/Lobo ataque.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D); //inimigo ataca
            SoundManager.CreateSound("Lobo morte", "Content/Sound/Level 6/Lobo morte.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D); //inimigo morre
            HP = 4;
        }

        void UpdateRun()
        {
            // Walks 2 px per tick in the facing direction.
            if (left)
            {
                Velocity.X = -2;
                animation.flip = SpriteEffects.None;
            }
            else
            {
                Velocity.X = 2;
                animation.flip = SpriteEffects.FlipHorizontally;
            }

            bool b;

            // Ledge check: a probe 24 px ahead of the leading edge, reaching 24 px below the feet,
            // that finds no ground turns the wolf.
            if (left)
            {
                if (!Sandbox.Self.LineCastSlope(new Vector2(collisionBounds.Left - 24, collisionBounds.Bottom), new Vector2(collisionBounds.Left - 24, (collisionBounds.Bottom + 24)), 24))
                {
                    ChangeState("flip", true);
                }

                // Wall check: a point 12 px ahead at mid-height that hits with its out flag false
                // also turns the wolf.
                if (Sandbox.Self.PointCast(new Point(collisionBounds.Left - 12, collisionBounds.Center.Y), out b) && !b)
                {
                    ChangeState("flip", true);
                }
            }

            else
            {
                if (!Sandbox.Self.LineCastSlope(new Vector2(collisionBounds.Right + 24, collisionBounds.Bottom), new Vector2(collisionBounds.Right + 24, (collisionBounds.Bottom + 24)), 24))
                {
                    ChangeState("flip", true);
                }

                if (Sandbox.Self.PointCast(new Point(collisionBounds.Right + 12, collisionBounds.Center.Y), out b) && !b)
                {

                    ChangeState("flip", true);
                }
            }

            if (attackDelayTimer > 0)
                attackDelayTimer--;

            // Lunge needs the cooldown at zero and the hero within 100 px, measured between
            // positions.
            if (attackDelayTimer == 0 && Vector2.Distance(Sandbox.Self.hero.Position, Position) < 100)
            {
                if (Sandbox.Self.hero.collisionBounds.Left < collisionBounds.Left)
                {

                    // It only lunges the way it already faces; a hero behind it is left to the
                    // patrol's next turn.
                    if (!left)
                        return;

                    // Requires ground 25 px ahead and 10 px below the feet, and nothing solid 10
                    // px above the feet there, so it won't lunge off a ledge or into a step.
                    // Returning here skips the cooldown reset, so the check repeats next tick.
                    if (!Sandbox.Self.PointCast(new Point(collisionBounds.Left - 25, collisionBounds.Bottom + 10)) || Sandbox.Self.PointCast(new Point(collisionBounds.Left - 25, collisionBounds.Bottom - 10)))
                        return;

                    animation.flip = SpriteEffects.None;
                }

                else
                {

                    if (left)
                        return;

                    if (!Sandbox.Self.PointCast(new Point(collisionBounds.Right + 25, collisionBounds.Bottom + 10)) || Sandbox.Self.PointCast(new Point(collisionBounds.Right + 25, collisionBounds.Bottom - 10)))
                        return;

                    animation.flip = SpriteEffects.FlipHorizontally;
                }

                var sound = SoundManager.PlaySceneSoundFX("Lobo ataque", false);
                sound.setVolume(0.7f);

                ChangeState("attack", true);
                attackDelayTimer = 120;
            }
        }

        /// <summary>
        /// Waits for the turn animation to finish, then inverts the facing and resumes running.
        /// </summary>
        void UpdateFlip()
        {
            if (this.animation.currentAnimation.isFinished)
            {
                left = !left; //inverte a direção que ele está olhando

                ChangeState("run", true);
            }
        }

        void UpdateAttack()
        {
            bool a = false;
            bool c = false;
            // Lunges at 3.5 px per tick in the facing direction.
            if (animation.flip == SpriteEffects.None)
                Velocity.X = -3.5f;
            else
                Velocity.X = 3.5f;

            // Probes just outside each bottom corner. If the left probe hits, the right one isn't
            // evaluated and c stays false. A hit with both flags false ends the lunge early.
            if (Sandbox.Self.PointCast(new Point(collisionBounds.Left - 2, collisionBounds.Bottom - 1), out a) || Sandbox.Self.PointCast(new Point(collisionBounds.Right + 2, collisionBounds.Bottom - 1), out c))
            {
                if (!a && !c)
                {
                    Velocity.X = 0;
                    ChangeState("run", true);
                }
            }

            // Once the animation finishes, the wolf stops and waits out the recovery ticks.
            if (this.animation.currentAnimation.isFinished)
            {
                Velocity.X = 0f;
                attackRecoveryTimer++;
                if (attackRecoveryTimer > 6)
                {
                    attackRecoveryTimer = 0;
                    ChangeState("run", true);
                }
            }

            // Mid-lunge ledge check 8 px ahead and 10 px below; the wolf starts turning but keeps
            // drifting at 1.5 px per tick.
            if (Velocity.X > 0 && !Sandbox.Self.PointCast(new Point(collisionBounds.Right + 8, collisionBounds.Bottom + 10)) && !a && !c)
            {
                ChangeState("flip", true);
                Velocity.X = 1.5f;
            }

            else
            {
                if (Velocity.X < 0 && !Sandbox.Self.PointCast(new Point(collisionBounds.Left - 8, collisionBounds.Bottom + 10)) && !a && !c)
                {
                    ChangeState("flip", true);
                    Velocity.X = -1.5f;
                }
            }
        }
        void UpdateHurt()
        {
            // The death sound plays once, on the tick when the animation's time counter reads 2.
            if (HP <= 0 && this.animation.timeCounter == 2)
            {
                var sound = SoundManager.PlaySceneSoundFX("Lobo morte", false);
                sound.setVolume(0.66f);
            }

            // A living wolf still in the air stays hurt until it lands, even after the animation
            // ends. A dead one is removed as soon as either condition holds.
            if (OnGround || this.animation.currentAnimation.isFinished)
            {
                if (OnGround && HP > 0)
                {
                    ChangeState("run", true);
                }

                if (HP <= 0)
                {
                    if (_eventEnemy)
                        GameObjects.MassacreEventAchievement.KilledEventEnemy();
                    Sandbox.Self.AddObject(new DeathAnimation(collisionBounds.Center.ToVector2(), 1, false));
                    kill = true;
                }
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            // A dead wolf no longer hurts the hero; contact deals 4 while lunging and 2 otherwise.
            if (HP <= 0)
                return;
            if (otherObject is Hero)
            {
                if (currentState.name == "attack")
                    (otherObject as Hero).Hurt(4, collisionBounds, true);
                else
                    (otherObject as Hero).Hurt(2, collisionBounds, true);
            }
            base.OnCollide(otherObject);
        }

        public override bool Hurt(int damage, int invulTime = 0)
        {
            Rectangle heroHitBox = Sandbox.Self.hero.collisionBounds;

            // A zero invulnerability argument is replaced by the hurt animation's length.
            if (invulTime == 0)
            {
                invulTime = animation.animationList["hurt"].animationDuration;
            }

            if (this.invulTime == 0 && currentState.name != "dying")
            {
                this.invulTime = invulTime;

                HP -= damage;
                tintTimer = 10;
                // While flinchInvulTime is still running, a surviving wolf takes the damage but
                // gets no knockback. This early return also skips renewing flinchInvulTime.
                if (HP > 0 && currentState.name != "hurt")
                {
                    if (flinchInvulTime > 0)
                        return true;
                    ChangeState("hurt", true);
                    // Knockback points away from the hero: a hero to the right gives Velocity (-1,
                    // -3), up and to the left.
                    if (heroHitBox.Center.X > collisionBounds.Center.X)
                    {
                        Velocity.X = -1;
                        Velocity.Y = -3;
                    }
                    else
                    {
                        Velocity.X = 1;
                        Velocity.Y = -3;
                    }
                }
                else if (HP <= 0 && currentState.name != "hurt")
                {
                    ChangeState("hurt", true);
                    if (heroHitBox.Center.X > collisionBounds.Center.X)
                    {
                        Velocity.X = -1;
                        Velocity.Y = -3;
                    }
                    else
                    {
                        Velocity.X = 1;
                        Velocity.Y = -3;
                    }
                }
                // Each accepted hit that gets here blocks knockback for the next 120 ticks.
                flinchInvulTime = 120;

                return true;
            }
            return false;
        }

        public override void CalculateCollisionBounds()
        {
            // A 48x42 box from x-24 to x+24 and y-12 to y+30 around Position.
            collisionBounds = new Rectangle(this.Position.intX() - 24, this.Position.intY() - 12, 48, 42);
        }
    }
}
