/*
 * A stationary snake that spits fireballs in the direction it faces. Idle waits for a cooldown and
 * a hero within 400 px on its facing side, then charging plays the attack sound and launches a
 * fireball on its 64th tick. Hurt takes HP off, knocks the snake away from the hero and puts it in
 * the hurt state. UpdateHurt then sends it to recover or, when HP is gone, to dying, which fades
 * it out. The counter and attackTimer fields carry the timing between idle and charging.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MelneTia.Scenes;
using MelneTia.Objects.Projectiles;
using FMOD;
using MelneTia.Core;

namespace MelneTia.Objects.Enemies
{
    class RedSnake : Enemy
    {
        /// <summary>
        /// Ticks left before idle may start another attack; set to 120 each time an attack begins.
        /// </summary>
        int attackTimer;
        /// <summary>
        /// Ticks spent in the current charge; reset to 0 by UpdateIdle, so the attack sound plays
        /// on its first tick and the fireball spawns on its 64th.
        /// </summary>
        int counter;

        public RedSnake(bool facingLeft, string onDeathSwitch, string onDamageSwitch)
            : base(Loader.LoadTexture("Enemies/red_snake", Loader.ContentGroup.LEVEL), null)
        {
            animation = new Animation(texture);
            animation.AddAnimationC("idle", 64, 64, 6, 8, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0);
            animation.AddAnimationC("hurt", 64, 64, new int[] { 0, 0 }, 32, Animation.LoopType.FixedLastFrame, 0, 128, 0, 0);
            animation.AddAnimationC("dying", 64, 64, 1, 32, Animation.LoopType.FixedLastFrame, 0, 128, 0, 0);
            animation.AddAnimationC("recover",64, 64, new int[] { 1, 1 }, 4, Animation.LoopType.FixedLastFrame, 0, 128, 0, 0);
            animation.AddAnimationC("charging", 64, 64, 11, 8, Animation.LoopType.FixedLastFrame, 0, 64, 0, 0);


            AddState("idle", UpdateIdle);
            AddState("hurt", UpdateHurt);
            AddState("dying", UpdateDying);
            AddState("charging", UpdateCharging);
            AddState("recover", UpdateRecover);
            ChangeState("idle", true);
            HP = 2;
            // Facing is stored only in the sprite flip: None means facing left, and every later
            // direction test reads this value.
            animation.flip = facingLeft ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
            Offset = new Rectangle(15, 30, -30, -30);
            this.onDeathSwitch = onDeathSwitch;
            this.onDamageSwitch = onDamageSwitch;
            averageGoldDrop = 5;
            // The names registered here are the keys the update and hurt code use to play these
            // sounds, so they must match exactly.
            SoundManager.CreateSound("RedSnake_attack",@"Content/Sound/Level 1/RedSnake_attack.ogg", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Cobra Dano", @"Content/Sound/Level 1/Cobra dano.ogg", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("RedSnake_fireball", @"Content/Sound/Level 1/RedSnake_fireball.ogg", MODE.LOOP_OFF | MODE._2D);
        }

        private void UpdateCharging()
        {
            // Velocity is zeroed in idle, charging and recover so knockback from a hit does not
            // keep sliding the snake.
            Velocity.X = 0;
            if (animation.currentAnimation.isFinished)
            {
                ChangeState("idle", true);
            }
            if (counter == 0)
            {
                SoundManager.PlaySceneSoundFX("RedSnake_attack", false).setVolume(0.7f);
            }
            counter++;
            if (counter == 64)
            {
                // The fireball moves 3 px along X toward the facing side: a flipped (right-facing)
                // snake fires at +3, an unflipped one at -3.
                AnimatedProjectile projectile = new AnimatedProjectile(
                    Loader.LoadTexture("Particles/fireball", Loader.ContentGroup.LEVEL),
                    new Vector2(animation.flip == SpriteEffects.FlipHorizontally ? 3 : -3, 0),
                    2, new Point(16,8));
                projectile.Position = new Vector2(Position.X, Position.Y + 4);
                projectile.animation.AddAnimationC("default", 47, 35, 7, 2, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0);
                // When the explosion animation finishes its action flags the projectile for
                // removal; OnDetonate only starts that animation.
                projectile.animation.AddAnimationC("explode", 64, 64, 10, 2, Animation.LoopType.LoopOnce, 0, 70, 0, 0, () =>
                {
                    projectile.kill = true;
                });
                projectile.OnDetonate = () =>
                {
                    // The check against "explode" keeps repeated detonations from replaying the
                    // sound; off-screen blasts stay silent.
                    if (projectile.onScreen && projectile.animation.currentAnimation.name != "explode")
                    {
                        SoundManager.PlaySound("RedSnake_fireball", false, ChannelGroupManager.SceneFX).setVolume(0.48f);
                    }
                    projectile.animation.SetAnimation("explode", false);
                    projectile.velocity = Vector2.Zero;
                    projectile.active = false;
                };
                projectile.spriteLayer = 3;
                projectile.animation.SetAnimation("default", false);
                // The fireball texture faces the other way from the snake's, so its flip is the
                // opposite of the snake's.
                projectile.animation.flip = animation.flip == SpriteEffects.FlipHorizontally ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
                // Fireballs pass through enemies, including this snake type, but can collide with
                // other projectiles.
                projectile.ignoredTypes.Add(typeof(Enemy));
                projectile.ignoredTypes.Remove(typeof(Projectile));
                projectile.offset = animation.flip == SpriteEffects.FlipHorizontally ? new Point(6,0) : new Point(-6,0);
                projectile.ignoredTypes.Add(GetType());
                Sandbox.Self.AddObject(projectile);
            }
        }

        private void UpdateRecover()
        {
            Velocity.X = 0;
            if (animation.currentAnimation.isFinished && OnGround && HP > 0)
            {
                ChangeState("idle", true);
            }
        }

        private void UpdateIdle()
        {
            Velocity.X = 0;
            if(attackTimer > 0)
                attackTimer--;
            // Example: with the cooldown at 0 and the hero 300 px away, an unflipped snake attacks
            // only if the hero's left edge is left of its own; otherwise it returns and the
            // cooldown stays at 0, so the check repeats every tick.
            if (attackTimer == 0 && Vector2.Distance(Sandbox.Self.hero.Position, Position) < 400)
            {
                if (animation.flip != SpriteEffects.FlipHorizontally && Sandbox.Self.hero.collisionBounds.Left < this.collisionBounds.Left)
                {
                    ChangeState("charging", true);
                }
                else if (animation.flip != SpriteEffects.None && Sandbox.Self.hero.collisionBounds.Left > this.collisionBounds.Left)
                {
                    ChangeState("charging", true);
                }
                else { return; }
                // Reached only after a state change, so a hero behind the snake neither resets the
                // charge counter nor starts the cooldown.
                counter = 0;
                attackTimer = 120;
            }
        }

        private void UpdateHurt()
        {
            if (HP <= 0)
            {
                // A dead snake leaves the hurt state as soon as it lands or its hurt animation
                // ends, spawning one death effect as it changes to dying.
                if (animation.currentAnimation.isFinished || OnGround)
                {
                    Scenes.Sandbox.Self.AddObject(new DeathAnimation(Position,1f));
                    ChangeState("dying", true);
                }
            }
            // A living snake recovers on landing, whether or not the hurt animation has finished.
            if (OnGround && HP > 0)
            {
                ChangeState("recover", true);
            }
        }

        private void UpdateDying()
        {
            Velocity.X = 0;            
            Velocity.Y = 0;
            // Fades by 0.1 per tick, so a dying snake disappears after about 10 ticks.
            animation.alpha -= .1f;
            if (animation.alpha <= 0f)
            {
                kill = true;
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            // A dying snake neither damages the hero nor reaches the base collision handling.
            if (currentState.name == "dying")
            {
                return;
            }
            if (otherObject is Hero)
            {
                DamageHero(2, otherObject as Hero);
            }
            base.OnCollide(otherObject);
        }

        public override bool Hurt(int damage, int invulTime = 0)
        {
            Rectangle dude;
            dude = Scenes.Sandbox.Self.hero.collisionBounds;
            if(invulTime == 0)
            {
                // With no window given, invulnerability lasts as long as the hurt animation.
                invulTime = animation.animationList["hurt"].animationDuration;
            }
            // Hits during an invulnerability window or while dying are rejected with false.
            if (this.invulTime == 0 && currentState.name != "dying")
            {
                this.invulTime = invulTime;
                HP -= damage;
                SoundManager.PlaySceneSoundFX("Cobra Dano", false).setVolume(0.6f);
                tintTimer = 10;
                if (HP > 0 && currentState.name != "hurt")
                {
                    // While flinch time is left, a surviving snake takes the damage but is not
                    // knocked back again.
                    if (flinchInvulTime > 0)
                    {
                        return true;
                    }
                    ChangeState("hurt", true);

                    // Knockback pushes 1 px away from the hero's center and 3 px upward.
                    if (dude.Center.X > this.collisionBounds.Center.X)
                    {
                        this.Velocity.X = -1;
                        this.Velocity.Y = -3;
                    }
                    else
                    {
                        this.Velocity.X = 1;
                        this.Velocity.Y = -3;
                    }
                }
                else if (HP <=0 && currentState.name != "hurt")
                {
                    // A killing blow always knocks the snake back, even inside the flinch window,
                    // so it enters the hurt state where its death is handled.
                    ChangeState("hurt", true);
                    if (dude.Center.X > this.collisionBounds.Center.X)
                    {
                        this.Velocity.X = -1;
                        this.Velocity.Y = -3;
                    }
                    else
                    {
                        this.Velocity.X = 1;
                        this.Velocity.Y = -3;
                    }
                }
                
                // Every accepted hit starts a 45-tick window in which later non-lethal hits skip
                // the knockback.
                this.flinchInvulTime = 45;
                return true;
            }
            else
            {
                return false;
            }

        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
