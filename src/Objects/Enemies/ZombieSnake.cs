/*
 * Implements a patrolling snake enemy and, alongside it, the two projectiles it fires, a one-shot
 * spawn effect and a timed crushing block. ZombieSnake runs on named states registered with
 * AddState and switched with ChangeState. It sits in idle until the hero comes near, then walks.
 * From walk it either bites (chargingMelee, then attack, ending in recover or walk) or shoots
 * (charging spawns a projectile on one animation tick). Hurt moves it into hurt, which ends in
 * recover or in dying; dying fades the sprite out and can set a switch. The aztec flag picks the
 * texture, the sound file and AztecShockProjectile instead of ZombieProjectile. Crusher runs its
 * own frame timer through a fall/rest/rise/wait cycle and freezes once the hero's HP is zero or
 * below at a cycle checkpoint.
 */
#region using directives

using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Objects.Projectiles;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using MelneTia.Engine.Core.Objects;
using Penumbra;
using System.Diagnostics;
using MelneTia.Engine.Music.ScriptedEvents;

#endregion

namespace MelneTia.Objects.Enemies
{
    /// <summary>
    /// Enemy with 4 HP that turns at ledges and walls, bites when the hero is close and shoots when
    /// the hero is at mid range and at the same height. Both attacks share one 120-frame cooldown.
    /// </summary>
    class ZombieSnake : Enemy
    {
        /// <summary>
        /// Walking direction. True moves at -1.4 and draws the sprite unflipped, so
        /// FlipHorizontally elsewhere in this class means facing right.
        /// </summary>
        bool _left;
        /// <summary>
        /// Cooldown counted down only by grounded walk frames. Either attack sets it to 120, and
        /// neither attack starts until it is back at 0.
        /// </summary>
        int _attackDelayTimer;
        /// <summary>
        /// Frame counter for the bite wind-up. Walk resets it to 0 on entry; it plays the sound at
        /// 0 and starts the lunge at 45.
        /// </summary>
        private int _chargeMeleeAttackTimer;

        /// <summary>
        /// Channel of the wind-up sound started by UpdateChargeMelee.
        /// </summary>
        private FMOD.Channel _attackFxChannel;
        /// <summary>
        /// Set to true when the dying fade ends. It stays null when the constructor receives an
        /// empty name.
        /// </summary>
        private Switch _onKillSwitch;
        private bool _aztec;

        /// <summary>
        /// Counts consecutive grounded walk frames in which the integer X position did not change.
        /// </summary>
        private int stuckCounter; // Number of left/right flips
        private float lastPosX; // Last x position

        /// <summary>
        /// Projectile sound channels. The first is used by the aztec wind-up at tick 30 and the
        /// second by the plain shot at tick 70. Hurt stops both.
        /// </summary>
        FMOD.Channel _chargingChannel;
        FMOD.Channel _chargingChannel2;

        public ZombieSnake(string onKillSwitch, bool aztec = false) : base(Loader.LoadTexture((aztec ? "Enemies/aztec_snake" : "Enemies/DLC_MORTOS/zombie_snake"), Loader.ContentGroup.LEVEL))
        {
            // An empty name means no kill switch, and UpdateDying checks for that null.
            if (onKillSwitch != "")
            {

                _onKillSwitch = SwitchManager.local.GetSwitch(onKillSwitch);
            }

            animation = new Animation(texture);
            _aztec = aztec;

            animation.AddAnimationC("idle", 64, 64, 1, 32, Animation.LoopType.FixedLastFrame, 0, 0);
            animation.AddAnimationC("walk", 64, 64, 6, 6, Animation.LoopType.InfiniteLoop, 0, 0);
            animation.AddAnimationC("attack", 64, 64, 6, 8, Animation.LoopType.FixedLastFrame, 320, 64, 0, 0);

            animation.AddAnimationC("hurt", 64, 64, new int[] { 0, 0 }, 32, Animation.LoopType.FixedLastFrame, 0, 64 * 3);
            animation.AddAnimationC("dying", 64, 64, 1, 32, Animation.LoopType.FixedLastFrame, 0, 64 * 3);
            animation.AddAnimationC("recover", 64, 64, new int[] { 0, 0 }, 4, Animation.LoopType.FixedLastFrame, 64, 64 * 3);
            animation.AddAnimationC("chargingMelee", 64, 64, 5, 8, Animation.LoopType.FixedLastFrame, 0, 64);
            animation.AddAnimationC("charging", 64 + 8, 64, 13, 7, Animation.LoopType.FixedLastFrame, 0, 64 * 2, 0, -4);

            // State names reuse the animation names registered above, so each ChangeState call
            // here names both a state and an animation.
            AddState("idle", UpdateIdle);
            AddState("walk", UpdateWalk);
            AddState("attack", UpdateAttack);
            AddState("hurt", UpdateHurt);
            AddState("dying", UpdateDying);
            AddState("charging", UpdateCharging);
            AddState("chargingMelee", UpdateChargeMelee);
            AddState("recover", UpdateRecover);

            // Starts idle and stays there until the hero is within 640 units.
            ChangeState("idle", true);
            HP = 4;
            Offset = new Rectangle(25, 30, -50, -30);

            _chargeMeleeAttackTimer = 0;

            damageTint = Color.GhostWhite;

            averageGoldDrop = 5;


            SoundManager.CreateSound("snakeJump", "Content/Sound/Level 1/GreenSnake_attack.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Cobra Dano Zombie", "Content/Sound/DLC_MORTOS/Dark Snake Dano.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            // Both variants register the projectile sound under the same key, so the later play
            // calls by that name need no branch on the file.
            if (aztec)
                SoundManager.CreateSound("Dark Snake Projetil", "Content/Sound/Level 10/AztecSnakeAttack.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            else
                SoundManager.CreateSound("Dark Snake Projetil", "Content/Sound/DLC_MORTOS/Dark Snake Projetil.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

        }

        /// <summary>
        /// Uses straight-line distance, so a hero 640 units directly above or below wakes the snake
        /// just as one to the side does.
        /// </summary>
        void UpdateIdle()
        {
            if (Vector2.Distance(Sandbox.Self.hero.Position, Position) < 640f)
            {
                ChangeState("walk", true);
            }
        }

        /// <summary>
        /// Holds still until the recover animation ends. It returns to walk only while HP is
        /// positive.
        /// </summary>
        void UpdateRecover()
        {
            Velocity.X = 0;

            if (animation.currentAnimation.isFinished && HP > 0)
            {
                ChangeState("walk", true);
            }
        }

        /// <summary>
        /// Standing ranged attack timed from the animation's timeCounter. Tick 30 plays the aztec
        /// wind-up sound and tick 70 launches the projectile; when the animation finishes, control
        /// goes back to walk.
        /// </summary>
        void UpdateCharging()
        {
            Velocity.X = 0;

            if (animation.currentAnimation.isFinished)
            {
                ChangeState("walk", true);
                // Returning here keeps the tick checks below from running on the frame that
                // already left the state.
                return;
            }

            // The checks are exact comparisons, so each event happens on a single tick of the
            // animation.
            if (animation.timeCounter == 30)
            {
                if (_aztec)
                {
                    _chargingChannel = SoundManager.PlaySceneSoundFX("Dark Snake Projetil", false);
                    _chargingChannel.setVolume(.7f);
                }
            } else if (animation.timeCounter == 70)
            {
                AnimatedProjectile proj;

                // Facing right (FlipHorizontally) gives +3 on X and facing left gives -3. The
                // aztec shot also receives 5 as its damage argument.
                if (!_aztec)
                    proj = new ZombieProjectile(new Vector2((animation.flip == SpriteEffects.FlipHorizontally) ? 3 : -3, 0));
                else
                    proj = new AztecShockProjectile(new Vector2((animation.flip == SpriteEffects.FlipHorizontally) ? 3f : -3f, 0), 5);

                // Spawns the projectile at the snake's position, 4 units lower.
                proj.Position = new Vector2(Position.X, Position.Y + 4);

                if (!_aztec)
                {
                    // The plain variant plays its sound at launch; the aztec variant already
                    // played its sound at tick 30.
                    _chargingChannel2 = SoundManager.PlaySceneSoundFX("Dark Snake Projetil", false);
                    _chargingChannel2.setVolume(.9f);
                }

                Sandbox.Self.AddObject(proj);
            }
        }

        /// <summary>
        /// Velocity and facing are set every frame from _left. Everything else runs only while
        /// OnGround, so in the air the snake keeps its walking speed but does not turn or attack.
        /// </summary>
        void UpdateWalk()
        {
            if (_left)
            {
                Velocity.X = -1.4f;
                animation.flip = SpriteEffects.None;
            }
            else
            {
                Velocity.X = 1.4f;
                animation.flip = SpriteEffects.FlipHorizontally;
            }

            if (OnGround)
            {
                bool collides;

                // Checks for ledges and left/right collisions
                if (_left)
                {
                    // Casts 24 units straight down from the front bottom corner. Finding nothing
                    // means a ledge ahead, so the snake turns around.
                    if (!Sandbox.Self.LineCast(new Vector2(collisionBounds.Left, collisionBounds.Bottom), new Vector2(collisionBounds.Left, collisionBounds.Bottom + 24)))
                        _left = false;

                    // Probes 4 units beyond the front edge at mid height. It turns when PointCast
                    // reports a hit but sets collides to false.
                    if (Sandbox.Self.PointCast(new Point(collisionBounds.Left - 4, collisionBounds.Center.Y), out collides))
                        if (!collides)
                            _left = false;
                }
                else
                {
                    if (!Sandbox.Self.LineCast(new Vector2(collisionBounds.Right, collisionBounds.Bottom), new Vector2(collisionBounds.Right, collisionBounds.Bottom + 24)))
                        _left = true;

                    if (Sandbox.Self.PointCast(new Point(collisionBounds.Right + 4, collisionBounds.Center.Y), out collides))
                        if (!collides)
                            _left = true;
                }

                // Stuck-wall detection
                if ((int)lastPosX == (int)Position.X)
                {
                    // Example: if the integer X stays at 200 for five grounded frames, the count
                    // reaches 5, the direction flips and the count restarts. At 1.4 units per
                    // frame, unobstructed walking changes the integer X on every frame and keeps
                    // the count at 0.
                    stuckCounter++;

                    if (stuckCounter >= 5)
                    {
                        _left = !_left;
                        stuckCounter = 0;
                    }
                }
                else
                {
                    stuckCounter = 0;
                }
                lastPosX = Position.X;

                // Updates attack timer
                if (_attackDelayTimer > 0)
                    _attackDelayTimer--;

                // Attack (bite) check
                if (_attackDelayTimer == 0 && Vector2.Distance(Sandbox.Self.hero.Position, Position) < 100)
                {
                    // Picks the hero's side by comparing left edges, then requires floor ahead
                    // before biting.
                    if (Sandbox.Self.hero.collisionBounds.Left < collisionBounds.Left)
                    {
                        // The bite needs something solid 25 units ahead and 10 below the bottom,
                        // and nothing 25 ahead and 10 above the bottom. Otherwise the method
                        // returns without setting the cooldown, which also skips the ranged check
                        // this frame, so the bite check repeats on the next frame.
                        if (!Sandbox.Self.PointCast(new Point(collisionBounds.Left - 25, collisionBounds.Bottom + 10))
                            || Sandbox.Self.PointCast(new Point(collisionBounds.Left - 25, collisionBounds.Bottom - 10)))
                        {
                            return;
                        }

                        animation.flip = SpriteEffects.None;
                    }
                    else
                    {
                        if (!Sandbox.Self.PointCast(new Point(collisionBounds.Right + 25, collisionBounds.Bottom + 10))
                            || Sandbox.Self.PointCast(new Point(collisionBounds.Right + 25, collisionBounds.Bottom - 10)))
                        {
                            return;
                        }

                        animation.flip = SpriteEffects.FlipHorizontally;
                    }

                    // Starts the wind-up with its counter at 0. The cooldown is set here, so it
                    // only starts counting once the snake is back in walk.
                    ChangeState("chargingMelee", true);
                    _chargeMeleeAttackTimer = 0;

                    _attackDelayTimer = 120;
                }
                // Ranged attack check
                else if (_attackDelayTimer == 0 && MathHelper.Distance(Sandbox.Self.hero.Position.X, Position.X).Between(100, 360) && collisionBounds.InterceptHeight(Sandbox.Self.hero.collisionBounds))
                {
                    // When the hero's X lies inside the snake's bounds, neither check fires and
                    // the facing stays as walk set it.
                    if (Sandbox.Self.hero.Position.X > collisionBounds.Right)
                    {
                        animation.flip = SpriteEffects.FlipHorizontally;
                    }
                    if (Sandbox.Self.hero.Position.X < collisionBounds.Left)
                    {
                        animation.flip = SpriteEffects.None;
                    }

                    _attackDelayTimer = 120;
                    ChangeState("charging", true);
                }
            }
        }

        /// <summary>
        /// Wind-up before the lunge. The counter is incremented after the sound check, so the sound
        /// plays once. Calls 2 to 44 see a counter of 1 to 44 and hold still. The call that raises
        /// it to 45 switches to attack and sets the lunge speed.
        /// </summary>
        void UpdateChargeMelee()
        {
            if (_chargeMeleeAttackTimer == 0)
            {
                _attackFxChannel = SoundManager.PlaySound("snakeJump", false, ChannelGroupManager.SceneFX);
                _attackFxChannel.setVolume(.6f);
            }

            _chargeMeleeAttackTimer++;

            if (_chargeMeleeAttackTimer < 45)
            {
                Velocity.X = 0;
            }
            else
            {
                ChangeState("attack", true);
                animation.drawColor = Color.White;

                // The facing was set by the bite check in walk, so it decides the lunge direction:
                // 2.9 units per frame.
                if (animation.flip == SpriteEffects.None)
                {
                    Velocity.X = -2.9f;
                }
                else if (animation.flip == SpriteEffects.FlipHorizontally)
                {
                    Velocity.X = 2.9f;
                }
            }

        }

        void UpdateAttack()
        {
            bool collidesLeft = false;
            bool collidesRight = false;

            // Checks for obstruction and stops the attack
            if (Sandbox.Self.PointCast(new Point(collisionBounds.Left - 2, collisionBounds.Bottom - 1), out collidesLeft)
                || Sandbox.Self.PointCast(new Point(collisionBounds.Right + 2, collisionBounds.Bottom - 1), out collidesRight))
            {
                if (!collidesLeft && !collidesRight)
                {
                    Velocity.X = 0;
                    ChangeState("recover", true);
                }
            }

            // The ledge checks below still run after this, and may switch to recover in the same
            // frame.
            if (animation.currentAnimation.isFinished)
                ChangeState("walk", true);

            // Stops the lunge when nothing lies 10 units below the front bottom corner in the
            // direction of travel. Once velocity is 0, as after the obstruction stop, neither
            // branch runs.
            if (Velocity.X > 0
                && !Sandbox.Self.PointCast(new Point(collisionBounds.Right, collisionBounds.Bottom + 10))
                && !collidesLeft && !collidesRight)
            {
                ChangeState("recover", true);

            }
            else if (Velocity.X < 0
                 && !Sandbox.Self.PointCast(new Point(collisionBounds.Left, collisionBounds.Bottom + 10))
                 && !collidesLeft && !collidesRight)
            {
                ChangeState("recover", true);
            }
        }

        /// <summary>
        /// Runs during the knockback started by Hurt. With HP at zero or below, it waits until the
        /// hurt animation ends or the snake lands, then spawns the death effect, shakes the camera
        /// and enters dying. A living snake goes to recover as soon as it lands.
        /// </summary>
        void UpdateHurt()
        {
            if (HP <= 0)
            {
                if (animation.currentAnimation.isFinished || OnGround)
                {
                    Sandbox.Self.AddObject(new DeathAnimation(Position));
                    Sandbox.Self.cameraManager.ShakeCamera(4, 2, false);
                    ChangeState("dying", true);
                }
            }

            if (OnGround && HP > 0)
                ChangeState("recover", true);
        }

        /// <summary>
        /// Fades the sprite by 0.1 alpha per frame; from full opacity that takes about ten frames.
        /// It then marks the object for removal and sets the optional switch.
        /// </summary>
        void UpdateDying()
        {
            Velocity.X = 0;
            Velocity.Y = 0;
            animation.alpha -= 0.1f;

            if (animation.alpha <= 0f)
            {
                kill = true;

                if (_onKillSwitch != null)
                {
                    _onKillSwitch.value = true;
                }

            }
        }

        #region Overrides

        public override void OnCollide(Object2D otherObject)
        {
            // A dying snake neither damages the hero nor passes the collision to the base class.
            if (currentState.name == "dying") return;

            // Any other contact with the hero deals 2 damage.
            if (otherObject is Hero)
                DamageHero(2, otherObject as Hero);

            base.OnCollide(otherObject);
        }

        /// <summary>
        /// Stops both projectile sounds before anything else, even when the hit is ignored. Damage
        /// applies only when the current invulnerability is 0 and the snake is not dying. Returns
        /// true when damage was applied and false otherwise.
        /// </summary>
        public override bool Hurt(int damage, int invulTime = 0)
        {
            // Stores hero bounds for the knockback direction
            Rectangle refBounds = Sandbox.Self.hero.collisionBounds;

            // A caller that passes 0 gets the duration of the hurt animation as the
            // invulnerability time.
            if (invulTime == 0)
                invulTime = animation.animationList["hurt"].animationDuration;

            
            
            if (_attackFxChannel.hasHandle())
            {
                bool isPlaying = false;
                _attackFxChannel.isPlaying(out isPlaying);

            }
            
            if (SoundManager.ChannellStopped(_chargingChannel) == false)
            {
                _chargingChannel.stop();
            }
            if (SoundManager.ChannellStopped(_chargingChannel2) == false)
            {
                _chargingChannel2.stop();
            }

            if (this.invulTime == 0 && currentState.name != "dying")
            {
                this.invulTime = invulTime;
                HP -= damage;
                
                SoundManager.PlaySceneSoundFX("Cobra Dano Zombie");
                tintTimer = 10;

                // A surviving hit while a flinch window is open still costs HP but returns early.
                // It then skips the hurt state, the knockback and the reset of flinchInvulTime to
                // 120.
                if (HP > 0 && currentState.name != "hurt")
                {
                    if (flinchInvulTime > 0)
                        return true;
                    ChangeState("hurt", true);

                    // Directionally flings out the enemy when damaged
                    if (refBounds.Center.X > collisionBounds.Center.X)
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

                    // Directionally flings out the enemy when damaged with death velocity
                    if (refBounds.Center.X > collisionBounds.Center.X)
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
                
                // Opens a 120-frame flinch window after every applied hit that did not return
                // early.
                flinchInvulTime = 120;

                return true;
            }
            return false;
        }

        /// <summary>
        /// In stage 1 of world 1, while the EventmoedaDeOuro switch is false, the snake drops a
        /// falling gold coin, notifies the event and returns "Gold", which skips the base drop
        /// roll. Otherwise the base result is returned, and a "Heart" result is also reported to
        /// TripasCoracao.
        /// </summary>
        public override string CalculateDrops()
        {
            if ((Sandbox.Self.currentStage == 1) && (Sandbox.Self.currentWorld == 1) && !SwitchManager.local.GetSwitch("EventmoedaDeOuro").value)
            {
                Coin createdCoin = new Coin(true, "");
                createdCoin.Velocity = new Vector2(0, 2);
                createdCoin.Position = Position;
                Sandbox.Self.AddObject(createdCoin);
                MoedaDeOuroEvent.KilledSnake();
                return "Gold";
            }

            string drop = base.CalculateDrops();
            if (drop == "Heart")
            {
                TripasCoracao.Droppedheart();
            }

            return drop;
        }

        /// <summary>
        /// In debug mode, marks on the facing side the two bite probes 25 units out and the ledge
        /// probe under the front edge, matching the points tested in UpdateWalk and UpdateAttack.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            // For debug purposes
            if (HeroGame.DrawDebug)
            {
                if (animation.flip == SpriteEffects.FlipHorizontally)
                {
                    spriteBatch.DrawRectangle(new Point(collisionBounds.Right + 25, collisionBounds.Bottom + 10).ToRectangle(), Color.Red);
                    spriteBatch.DrawRectangle(new Point(collisionBounds.Right + 25, collisionBounds.Bottom - 10).ToRectangle(), Color.Red);
                    spriteBatch.DrawRectangle(new Point(collisionBounds.Right, collisionBounds.Bottom + 10).ToRectangle(), Color.Red);
                }
                else if (animation.flip == SpriteEffects.None)
                {
                    spriteBatch.DrawRectangle(new Point(collisionBounds.Left - 25, collisionBounds.Bottom + 10).ToRectangle(), Color.Red);
                    spriteBatch.DrawRectangle(new Point(collisionBounds.Left - 25, collisionBounds.Bottom - 10).ToRectangle(), Color.Red);
                    spriteBatch.DrawRectangle(new Point(collisionBounds.Left, collisionBounds.Bottom + 10).ToRectangle(), Color.Red);
                }

            }

            base.Draw(spriteBatch);
        }
        #endregion
    }

    /// <summary>
    /// Poison ball fired by the plain snake. Both sides of the texture choice load the same sheet;
    /// direction is shown by flipping the sprite when the ball moves left.
    /// </summary>
    class ZombieProjectile : AnimatedProjectile
    {
        public ZombieProjectile(Vector2 velocity) : base(Loader.LoadTexture((velocity.X > 0) ? "Enemies/DLC_MORTOS/zombie_snake_ball" : "Enemies/DLC_MORTOS/zombie_snake_ball", Loader.ContentGroup.LEVEL), velocity, 1, new Point(8, 8))
        {
            animation.AddAnimationC("idle", 36, 32, 7, 6, Animation.LoopType.InfiniteLoop, 0, 0);
            // The one-shot explosion removes the ball through its completion callback when it
            // ends.
            animation.AddAnimationC("boom", 36, 40, 4, 5, Animation.LoopType.LoopOnce, 0, 32, 0, 0, () =>
            {
                kill = true;
            });

            animation.SetAnimation("idle", false);
            ignoredTypes.Add(typeof(Enemy));

            if (velocity.X < 0)
            {
                animation.flip = SpriteEffects.FlipHorizontally;
            }
        }

        /// <summary>
        /// Each hit sets the hero's poison counter to 180 before the base hero handling runs.
        /// </summary>
        public override void OnCollideHero(Hero hero)
        {
            hero.statusEffect = Hero.StatusEffect.POISON;
            hero.poisonCounter = 180;
            base.OnCollideHero(hero);
        }

        /// <summary>
        /// Stops the ball where it is; removal waits for the boom animation to finish.
        /// </summary>
        public override void Detonate()
        {
            velocity = Vector2.Zero;
            animation.SetAnimation("boom", false);
        }

        /// <summary>
        /// Only the flying animation has real bounds. During boom, a zero-size rectangle at -999
        /// keeps the exploding ball from hitting anything again.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            if (animation.currentAnimation.name == "idle")
            {
                base.CalculateCollisionBounds();
            }
            else
            {
                collisionBounds = new Rectangle(-999, -999, 0, 0);
            }
        }
    }

    /// <summary>
    /// Electric ball fired by the aztec snake that carries a point light. It flies in "fire" until
    /// its counter passes 240, then plays "dissipando" while slowing down. It deals 5 shock damage
    /// to the hero and detonates against burnables, solids and enemy types that are not ignored.
    /// </summary>
    class AztecShockProjectile : AnimatedProjectile, ILightSource
    {
        /// <summary>
        /// Number of Update calls since the ball spawned.
        /// </summary>
        int counter;
        /// <summary>
        /// A single light instance, configured by GetLight and moved each frame by UpdateLight.
        /// </summary>
        Penumbra.PointLight light = new Penumbra.PointLight();

        public AztecShockProjectile(Vector2 velocity, int damage) : base(Loader.LoadTexture("Particles/eletricball-sheet", Loader.ContentGroup.LEVEL), velocity, damage, new Point(24, 36))
        {
            ignoredTypes.Add(typeof(Enemy));

            animation.AddAnimationC("fire", 47, 35, 7, 2, Animation.LoopType.InfiniteLoop, 3, 0);
            // Both one-shot animations end by removing the object through killObject.
            animation.AddAnimationC("boom", 64, 64, 7, 2, Animation.LoopType.LoopOnce, 0, 70, 0, 0, killObject);
            animation.AddAnimationC("dissipando", 47, 35, 6, 2, Animation.LoopType.LoopOnce, 0, 36, 0, 0, killObject);
            animation.SetAnimation("fire", false);
            animation.Scales = 1;
            // Registers the sound that Detonate plays.
            SoundManager.CreateSound("SnakeFireball", "Content/Sound/Level 1/RedSnake_fireball.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);


            lowPriority = true;
            spriteLayer = 4;
        }

        public void killObject()
        {
            kill = true;
        }

        public override void CalculateCollisionBounds()
        {
            // Builds the bounds from Position and size, then shifts them with CenterOnTopLeft.
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), size.X, size.Y).CenterOnTopLeft();
        }

        public override void Update(GameTime gameTime)
        {
            // Moving left flips the sprite horizontally and moving down flips it vertically; both
            // flags can be set at once.
            animation.flip = ((velocity.X < 0) ? SpriteEffects.FlipHorizontally : SpriteEffects.None) | (velocity.Y > 0 ? SpriteEffects.FlipVertically : SpriteEffects.None);
            // The origin is re-centred every frame because boom frames (64x64) differ in size from
            // fire frames (47x35), which keeps each animation centred on Position.
            animation.origin = animation.currentAnimation.frameSize / 2f;

            // The post-increment compares the old value: the switch happens on the call where
            // counter was 241, the 242nd update. The counter keeps rising afterwards, but the name
            // check keeps this to one switch.
            if ((counter++) > 240 && animation.currentAnimation.name == "fire")
            {
                animation.SetAnimation("dissipando", false);
            }

            if (animation.currentAnimation.name == "dissipando")
                velocity = Vector2.Lerp(velocity, Vector2.Zero, 0.14f);

            UpdateLight();
            base.Update(gameTime);
        }

        /// <summary>
        /// A ball scaled above 1 gets through the shield: it hurts the hero, clears the boss
        /// achievement flag on a landed hit and explodes. Any other ball takes the base shield
        /// handling.
        /// </summary>
        public override void OnCollideShield(Hero hero)
        {
            if (animation.scale.X > 1)
            {
                bool attack = hero.Hurt(5, collisionBounds, true, false, 1f, "shock", false, false);
                if (attack)
                {
                    SnakeBoss.willEarnAchievement = false;
                    Trace.WriteLine("Snake hited hero with fireball");
                }
                Detonate();
            }
            else
            {
                base.OnCollideShield(hero);
            }
        }

        public override void OnCollideHero(Hero hero)
        {
            // Skips inactive balls and balls set to ignore the hero. Otherwise it detonates even
            // when Hurt returns false.
            if (!active || ignoredTypes.Contains(typeof(Hero))) return;

            bool attack = hero.Hurt(5, collisionBounds, true, false, 1f, "shock", false, false);
            if (attack)
            {
                SnakeBoss.willEarnAchievement = false;
                Trace.WriteLine("Snake hited hero with fireball");
            }
            Detonate();
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Only a flying ball reacts, so an exploding or fading ball never detonates a second
            // time.
            if (animation.currentAnimation.name != "fire") return;
            if (otherObject is IBurnable || otherObject is Enemy || otherObject.isSolid == true)
            {
                Type otherType = otherObject.GetType();

                // First checks the exact type, then every ignored base type. Since Enemy is added
                // in the constructor, enemies of any subclass return here.
                if (ignoredTypes.Contains(otherType)) return;

                foreach (Type type in ignoredTypes)
                {
                    if (otherType.IsSubclassOf(type)) return;
                }

                Detonate();
            }
        }

        /// <summary>
        /// Draws the electric ball.
        /// </summary>
        /// <param name="spriteBatch">The sprite batch.</param>
        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.Draw(spriteBatch, Position);
        }

        public override void Detonate()
        {
            // The detonation sound plays only when boom is not already running: at full volume for
            // a ball scaled above 1, at 0.3 otherwise.
            if (animation.currentAnimation.name != "boom")
            {
                FMOD.Channel tempchannel = SoundManager.PlaySceneSoundFX("SnakeFireball", false);
                tempchannel.setVolume((animation.scale.X > 1 ? 1f : .3f));
            }
                animation.SetAnimation("boom", false);          
            velocity = Vector2.Zero;
        }

        #region ILightSource Implementation
        /// <summary>
        /// Sets colour, intensity, a scale of 160 and a position 8 units above the ball on the same
        /// light instance, and returns that instance.
        /// </summary>
        public Penumbra.Light GetLight()
        {
            
            light.Color = new Color(225, 200, 180);
            light.Intensity = 1.0f;
            
            light.SetScale = 160f;
            light.Enabled = true;
            light.Position = new Vector2(Position.X , Position.Y -8);
            light.ShadowType = Sandbox.Self.shadowtype;

            return light;
        }

        /// <summary>
        /// Does nothing while lighting is off; otherwise it keeps the light 8 units above the ball.
        /// </summary>
        public void UpdateLight()
        {
            if (!Sandbox.Self.EnableLighting)
                return;

            light.Position = new Vector2(Position.X, Position.Y - 8);    
        }
        #endregion
    }

    /// <summary>
    /// One-shot glitch effect at a fixed position that removes itself when its animation ends. It
    /// never collides.
    /// </summary>
    class SpawnGlitch : Object2D
    {
        MelneTia.Core.Animation anim;

        public SpawnGlitch(Vector2 position, float scale = 1f, bool soundless = false) : base()
        {
            anim = new Core.Animation(Loader.LoadTexture("Objects/portalglitch-Sheet", Loader.ContentGroup.LEVEL));
            anim.AddAnimationC("default2", 111, 99, 7, 3, Core.Animation.LoopType.LoopOnce, 0, 0, 0, 0, () =>
            {
                kill = true;
            });

            anim.SetAnimation("default2", false);
            Position = position;
            anim.Scales = scale;

            spriteLayer = 4;

            var bounds = Sandbox.Self.camera.GetCameraBounds();

            collidesWithSolid = false;
            ignoresCollision = true;
            // Inflate grows each side, so the sound area is the camera view plus 80 units left and
            // right and 40 units above and below.
            bounds.Inflate(80, 40);

            // The explosion sound plays only when sound is allowed and the position lies inside
            // the enlarged view.
            if (!soundless && bounds.Contains(position.ToPoint()))
            {
                SoundManager.CreateSound("DeathExplosion", "Content/Sound/All/death_explosion.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.PlaySceneSoundFX("DeathExplosion", false).setVolume(.55f);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The base update runs first, then the animation advances one step.
            anim.Update();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            anim.DrawCentered(spriteBatch, Position);
        }
    }

    /// <summary>
    /// Block that slides down (or right, when horizontal) by dropHeight and back on a frame timer.
    /// The crush flags follow falling, which stays true from the end of a rise through the top
    /// wait, the drop and the rest at the far end.
    /// </summary>
    class Crusher : Object2D, IShadowCaster
    {
        /// <summary>
        /// Frame counter for the current phase. Negative values count down a wait. Example: a
        /// timeOffset of -60 keeps the block still for 60 frames before the first drop starts at 1.
        /// </summary>
        int timer;
        /// <summary>
        /// Travel distance in pixels, down or right.
        /// </summary>
        int dropHeight;
        bool falling;
        bool horizontal;
        Vector2 initialPosition;
        /// <summary>
        /// When set, halves the horizontal block's impact volumes.
        /// </summary>
        private Switch OnSomEstourado;

        /// <summary>
        /// Latched true once the hero is found dead. From then on Update returns at once, so the
        /// block freezes where it is.
        /// </summary>
        bool canComeBack;

        /// <summary>
        /// Created by GetShadowHull; UpdateShadowCaster moves it, so GetShadowHull must run first
        /// while lighting is enabled.
        /// </summary>
        Hull hull;

        /// <summary>
        /// The horizontal variant loads the texture with a "2" suffix. timeOffset seeds the timer,
        /// which staggers blocks built with different offsets.
        /// </summary>
        public Crusher(int timeOffset, int dropHeight, bool horizontal, Vector2 position) : base(Loader.LoadTexture(("Objects/pyr_crusher" + (horizontal ? "2" : "")), Loader.ContentGroup.LEVEL))
        {
            falling = true;
            this.dropHeight = dropHeight;
            timer = timeOffset;
            isSolid = true; // just so engine knows to draw it in layer
            collidesWithSolid = false; // but does not push hero

            // Origin at the top left, so Position is the block's corner and the tweens move that
            // corner.
            setOrigin(0, 0);
            initialPosition = position;
            Position = position;
            this.horizontal = horizontal;

            // Ignores collisions with DedSword.
            ignoreCollisionWith.Add(typeof(DedSword));
            SoundManager.CreateSound("Pilar movendo", "Content/Sound/Level 4/Pilar movendo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Pilar batendo", "Content/Sound/Level 4/Pilar batendo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            OnSomEstourado = SwitchManager.local.GetSwitch("OnSomEstourado");
        }

        public override void Update(GameTime gameTime)
        {
            if (canComeBack) return;
            base.Update(gameTime);
            timer++;

            // Recomputed every frame so the base collision code sees the current phase.
            crushesVertically = falling && !horizontal;
            crushesHorizontally = falling && horizontal;



            if (timer == 0) // when the timer starts, stop if the hero is dead
            {
                if (VerifyHeroDed()) return;
            }


            // snippy snappy sounds
            if (!horizontal)
            {
                // Vertical cycle: the move sound at 1, the drop over frames 1 to 90, the impact
                // sound at 21, rest until 180, the rise over 120 frames, then a 180-frame wait.
                if (onScreen && timer == 1) // start going
                {
                    SoundManager.PlaySceneSoundFX("Pilar movendo", false).setVolume(.45f);
                }

                if (falling)
                {
                    if (timer == 21 && onScreen) // hits the ground
                    {
                        SoundManager.PlaySceneSoundFX("Pilar batendo", false).setVolume(.5f);
                    }
                    if (timer > 0 && timer <= 90)
                    {
                        // Bounces from the start position down to dropHeight over 90 frames; from
                        // 91 to 180 the block rests at the bottom.
                        Position.Y = initialPosition.Y + (float)Tween.BounceEaseOutSoft(timer, 0, dropHeight, 90f);
                    }
                    if (timer == 180)
                    {
                        VerifyHeroDed();
                        falling = false;
                        timer = 0;
                    }
                }
                else // rising
                {
                    // At timer 120 the ease reaches dropHeight, which puts the block back exactly
                    // at its start position.
                    Position.Y = initialPosition.Y + dropHeight - (float)Tween.CubicEaseOut(timer, 0, dropHeight, 120f);

                    if (timer == 120)
                    {
                        VerifyHeroDed();
                        falling = true;
                        // The jump to -180 starts the top wait, counted back up to 0 where the
                        // hero check runs again.
                        timer = -180;
                    }
                }
            }
            else // horizontal version
            {
                if (falling)
                {
                    if (timer > 0 && timer <= 90)
                    {
                        // Horizontal drop eased over 90 frames, followed by a rest until 270,
                        // twice as long as the vertical rest.
                        Position.X = initialPosition.X + (float)Tween.CubicEaseIn(timer, 0, dropHeight, 90f);
                    }
                    if (onScreen && timer == 90) // hits 
                    {
                        // The impact volume is 0.3, or 0.15 when OnSomEstourado is set.
                        float temp = (OnSomEstourado.value) ? .5f : 1;
                        SoundManager.PlaySceneSoundFX("Pilar batendo", false).setVolume(.3f * temp);
                    }
                    if (timer == 270)
                    {
                        VerifyHeroDed();
                        falling = false;
                        timer = 0;
                    }
                }
                else // rising
                {
                    // Returns over 120 frames with the same ease-in curve, reaching the start
                    // position at 120.
                    Position.X = initialPosition.X + dropHeight - (float)Tween.CubicEaseIn(timer, 0, dropHeight, 120f);

                    if (timer == 120)
                    {
                        if (onScreen)
                        {
                            float temp = (OnSomEstourado.value) ? .5f : 1;
                            SoundManager.PlaySceneSoundFX("Pilar batendo", false).setVolume(.15f * temp);
                        }
                        VerifyHeroDed();
                        falling = true;
                        timer = -180;
                    }
                }
            }
            UpdateShadowCaster();
        }

        /// <summary>
        /// Creates a new rectangle hull on each call, replacing the field, and places it at the
        /// centre of the collision bounds.
        /// </summary>
        public Hull GetShadowHull()
        {
            hull = Hull.CreateRectangle(new Vector2(collisionBounds.Width, collisionBounds.Height));
            hull.Position = collisionBounds.Center.ToVector2();
            hull.Scale = new Vector2(collisionBounds.Width, collisionBounds.Height);

            return hull;
        }

        public void UpdateShadowCaster()
        {
            // Does nothing while lighting is off; otherwise it keeps the hull on the block's
            // current bounds.
            if (!Sandbox.Self.EnableLighting) return;

            hull.Position = collisionBounds.Center.ToVector2();
            hull.Scale = new Vector2(collisionBounds.Width, collisionBounds.Height);
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Refreshes the crush flags before the base handling, so a collision uses the current
            // phase.
            crushesVertically = falling && !horizontal;
            crushesHorizontally = falling && horizontal;
            base.OnCollide(otherObject);
        }

        /// <summary>
        /// Sets the freeze latch when the hero's HP is zero or below and returns the latch. Nothing
        /// in this class clears it again.
        /// </summary>
        private bool VerifyHeroDed()
        {
            if (Sandbox.Self.hero.currentHP <= 0)
            {
                canComeBack = true;
            }
            return canComeBack;
        }

    }
}
