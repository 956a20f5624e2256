/*
 * Runs a hidden ambush enemy that starts in wait, unseen and unhittable, with short bounds. When
 * the hero comes within 80 px horizontally it plays the appear animation, whose end callback
 * starts the looping walk sound and switches to walk. While walking it patrols, turning at ledges
 * and walls, and it hurts the hero on contact. When its 4 HP run out, it plays the appear frames
 * in reverse and removes itself. Each Update eases the walk sound toward audible while it walks on
 * screen and toward silent otherwise.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Core;

namespace MelneTia.Objects.Enemies
{
    class MatoMonster : Enemy
    {
        /// <summary>
        /// Patrol direction; false means moving right. It is flipped by the ledge and wall probes
        /// in UpdateWalk.
        /// </summary>
        bool left;
        /// <summary>
        /// Set once in the constructor; such a monster never leaves wait and so cannot be hurt.
        /// </summary>
        bool noStand;
        /// <summary>
        /// Channel of the looping walk sound. It is started by the appear callback and stopped in
        /// Hurt on death.
        /// </summary>
        FMOD.Channel andandoChannel;

        
        public MatoMonster(float chance) : base(null, new Animation(Loader.LoadTexture("Enemies/DLC_MORTOS/matomonster")))
        {
            // A chance of 0 or less always lets the monster appear. Otherwise a failed NextBool
            // roll makes it stay hidden.
            if (chance > 0 && !RNG.NextBool(chance))
            {
                noStand = true;
            }
            animation.AddAnimationC("wait", 40, 60, 1, 32, Animation.LoopType.FixedLastFrame, 0, 60);
            animation.AddAnimationC("walk", 40, 60, 6, 6, Animation.LoopType.InfiniteLoop, 0, 0);
            // The callback fires when appear ends, so the monster starts walking only after it has
            // fully emerged.
            animation.AddAnimationC("appear", 40, 60, 9, 4, Animation.LoopType.FixedLastFrame, 0, 60, 0, 0, () => {
                andandoChannel = SoundManager.PlaySceneSoundFX("Mato Andando");
                ChangeState("walk");
            });
            // Disappear reuses the appear row with its nine frames in reverse order.
            animation.AddAnimationC("disappear", 40, 60, new int[] { 8, 7, 6, 5, 4, 3, 2, 1, 0 }, 4, Animation.LoopType.FixedLastFrame, 0, 60);

            AddState("wait", UpdateWait);
            AddState("walk", UpdateWalk);
            AddState("appear", UpdateAppear);
            AddState("disappear", UpdateDisappear);
            ChangeState("wait");
            HP = 4;

            SoundManager.CreateSound("Mato Andando", "Content/Sound/DLC_MORTOS/Mato Andando.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            SoundManager.CreateSound("Mato Dano", "Content/Sound/DLC_MORTOS/Mato Dano.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Mato Escondendo", "Content/Sound/DLC_MORTOS/Mato Escondendo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Mato Nascendo", "Content/Sound/DLC_MORTOS/Mato Nascendo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void Update(GameTime gameTime)
        {
            UpdateChannelsVolume();
            base.Update(gameTime);
        }

        /// <summary>
        /// Each call moves the volume 5% of the way to the target: from 0 toward 1.1 the first step
        /// gives 0.055. The targets sit past 1 and 0, so the eased value actually crosses them
        /// instead of only approaching them.
        /// </summary>
        void UpdateChannelsVolume()
        {
            if (andandoChannel.hasHandle())
            {
                bool playing = false;
                andandoChannel.isPlaying(out playing);
                if (playing)
                {
                    float volume = 0;
                    andandoChannel.getVolume(out volume);
                    if (onScreen && currentState.name == "walk")
                    {
                        andandoChannel.setVolume(MathHelper.Lerp(volume, 1.1f, 0.05f));
                    }
                    else
                    {
                        andandoChannel.setVolume(MathHelper.Lerp(volume, -0.1f, 0.05f));
                    }
                }
            }
        }

        /// <summary>
        /// Horizontal distance alone triggers the ambush; the hero's height does not matter.
        /// </summary>
        void UpdateWait()
        {
            if (noStand)
            {
                return;
            }
            if(MathHelper.Distance(Sandbox.Self.hero.Position.X, Position.X) < 80)
            {
                SoundManager.PlaySceneSoundFX("Mato Nascendo");
                ChangeState("appear");
            }
        }

        void UpdateWalk()
        {
            if (left)
            {
                Velocity.X = -1;
                animation.flip = SpriteEffects.FlipHorizontally;
            }
            else
            {
                Velocity.X = 1;
                animation.flip = SpriteEffects.None;
            }

            // Turns are decided only on the ground, so the monster does not reverse in mid-air.
            if (OnGround)
            {
                //turn around
                bool onSlope;
                if (left)
                {
                    // If a 24 px line down from the leading bottom corner finds no ground, the
                    // monster is at a ledge and turns back.
                    if (!Sandbox.Self.LineCast(new Vector2(collisionBounds.Left, collisionBounds.Bottom), new Vector2(collisionBounds.Left, collisionBounds.Bottom + 24), 4))
                    {
                        left = false;
                    }
                    // A solid point 4 px ahead at mid-height counts as a wall and turns the
                    // monster back, unless PointCast reports it as a slope the monster can walk
                    // up.
                    if (Sandbox.Self.PointCast(new Point(collisionBounds.Left - 4, collisionBounds.Center.Y), out onSlope))
                    {
                        if (!onSlope)
                        {
                            left = false;
                        }
                    }
                }
                else
                {
                    if (!Sandbox.Self.LineCast(new Vector2(collisionBounds.Right, collisionBounds.Bottom), new Vector2(collisionBounds.Right, collisionBounds.Bottom + 24), 4))
                    {
                        left = true;
                    }
                    if (Sandbox.Self.PointCast(new Point(collisionBounds.Right + 4, collisionBounds.Center.Y), out onSlope))
                    {
                        
                        if (!onSlope)
                        {
                            left = true;
                        }
                    }
                }
            }
        }

        void UpdateAppear()
        {

        }

        void UpdateDisappear()
        {
            Velocity.X = 0;
            if (animation.currentAnimation.isFinished)
            {
                kill = true;
                Sandbox.Self.AddObject(new DeathAnimation(Position, 1f));
            }
        }

        /// <summary>
        /// Outside walk, the early return also skips the base collision handling, so a waiting or
        /// fading monster neither harms the hero nor takes part in it.
        /// </summary>
        public override void OnCollide(Object2D otherObject)
        {
            if (currentState.name != "walk")
            {
                return;
            }
            if (otherObject is Hero)
            {
                (otherObject as Hero).Hurt(2, collisionBounds);
            }
            base.OnCollide(otherObject);
        }

        /// <summary>
        /// Both boxes end at Position.Y+30. Outside wait the box grows 15 px upward (20×45 instead
        /// of 20×30) to cover the risen body.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            if(currentState.name == "wait")
            {
                collisionBounds = new Rectangle(ExtensionMethods.intX(Position) - 10, ExtensionMethods.intY(Position), 20, 30);
                return;
            }
            collisionBounds = new Rectangle(ExtensionMethods.intX(Position) - 10, ExtensionMethods.intY(Position) - 15, 20, 45);
        }

        public override bool Hurt(int damage, int invulTime = 0)
        {
            if(currentState.name == "wait")
            {
                return false;
            }
            // The HP check keeps extra hits on a dying monster from replaying the death sounds and
            // restarting disappear.
            if (this.invulTime > 0 || HP <= 0)
            {
                return false;
            }

            this.invulTime = invulTime;
            HP -= damage;
            // The damage tint lasts as long as the invulnerability window.
            tintTimer = invulTime;
            SoundManager.PlaySceneSoundFX("Mato Dano");
            if (HP <= 0)
            {
                ChangeState("disappear");
                SoundManager.PlaySceneSoundFX("Mato Escondendo");
                if (!SoundManager.ChannellStopped(andandoChannel))
                {
                    andandoChannel.stop();
                }
            }

            return base.Hurt(damage, invulTime);
        }


    }
}
