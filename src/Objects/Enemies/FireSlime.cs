/*
 * Implements a fire slime enemy and the fire globs it throws off when hit. The slime starts idle
 * and starts walking once the hero is near. It paces back and forth, turning at ledges and walls,
 * and hurts the hero on contact. Alive, it keeps a looping flame sound and a point light that fade
 * with screen visibility and death. Each accepted hit sprays FireGlob particles, and a lethal hit
 * knocks the slime away from the hero before it dies. Freezing swaps the slime for a pushable ice
 * box, and hero fireballs heal it instead of hurting it.
 */
using MelneTia.Core;
using MelneTia.Objects.GameObjects;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
using MelneTia.Scenes;
using static MelneTia.Scenes.Sandbox;
using MelneTia.Engine.Core.Objects;
using Microsoft.Xna.Framework.Input;
using MelneTia.Engine.Core;
using MelneTia.Objects.Projectiles;

namespace MelneTia.Objects.Enemies
{
    /// <summary>
    /// HP starts at 8; Burn caps healing at that same value.
    /// </summary>
    class FireSlime : Enemy, IBurnable, ILightSource, IFreezable
    {
        /// <summary>
        /// Walking direction; UpdateWalk reads it for velocity and sprite flip and flips it at
        /// ledges and walls.
        /// </summary>
        public bool left;
        /// <summary>
        /// Set once the death animation has been spawned; it also makes CustomUpdate fade the light
        /// toward zero.
        /// </summary>
        public bool ded;
        PointLight light = new PointLight();
        /// <summary>
        /// Eased every update by CustomUpdate and copied into the light by UpdateLight and
        /// GetLight.
        /// </summary>
        private float lightIntensity;
        /// <summary>
        /// Looping flame sound started in the constructor; it is stopped on death or freeze.
        /// </summary>
        private Channel chamasChannel;

        public FireSlime()
            : base(null, new Animation(Loader.LoadTexture("Enemies/slime_fire", Loader.ContentGroup.LEVEL)))
        {
            // All three animations use 64x68 frames on separate sheet rows (y = 0, 68, 136);
            // "hurt" holds its last frame rather than looping.
            animation.AddAnimationC("idle", 64, 68, 8, 7, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0);
            animation.AddAnimationC("walk", 64, 68, 8, 7, Animation.LoopType.InfiniteLoop, 0, 68, 0, 0);
            animation.AddAnimationC("hurt", 64, 68, 6, 32, Animation.LoopType.FixedLastFrame, 0, 136, 0, 0);

            AddState("idle", UpdateIdle);
            AddState("walk", UpdateWalk);
            AddState("hurt", UpdateHurt);
            HP = 8;

            lightIntensity = 0;

            SoundManager.CreateSound("Slime dano", "Content/Sound/Level 3/Slime dano.ogg", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Slime morte", "Content/Sound/Level 3/Slime morte.ogg", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Slime andando", "Content/Sound/Level 3/Slime andando.ogg", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Slime chamas", "Content/Sound/Level 3/Slime chamas.ogg", MODE.LOOP_NORMAL | MODE._2D);
            SoundManager.CreateSound("Slime congelando", "Content/Sound/Level 6/Slime congelando.ogg", MODE.LOOP_OFF | MODE._2D);
            // Starts the flame loop at once, so it plays for the slime's whole life.
            chamasChannel = SoundManager.PlaySceneSoundFX("Slime chamas");

            ChangeState("idle", true);
        }

        public override void Update(GameTime gameTime)
        {
            // Each update moves the flame volume 5% of the way toward a target past the 0..1
            // range. Because of that, the volume crosses full or silent in a finite number of
            // steps instead of only approaching it. Example: from 0 on screen, 0 + (1.1 - 0) *
            // 0.05 = 0.055.
            if(chamasChannel.hasHandle())
            {
                bool playing = false;
                chamasChannel.isPlaying(out playing);
                if (playing)
                {
                    float volume = 0;
                    chamasChannel.getVolume(out volume);
                    if (onScreen)
                    {
                        
                        chamasChannel.setVolume(MathHelper.Lerp(volume, 1.1f, 0.05f));
                    }
                    else
                    {
                        chamasChannel.setVolume(MathHelper.Lerp(volume, -0.1f, 0.05f));
                    }
                }
            }
            UpdateLight();
            base.Update(gameTime);
        }

        /// <summary>
        /// The box is 30 wide, centred on X, with its top 3 above Position. It is 36 tall normally
        /// and 24 while hurt.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            if(currentState.name == "hurt")
            {
                collisionBounds = new Rectangle(Position.intX() - 15, Position.intY() - 3, 30, 24);

            }
            else
            {
                collisionBounds = new Rectangle(Position.intX() - 15, Position.intY() - 3, 30, 36);
            }
        }

        void UpdateIdle()
        {
            // Wakes when the hero is closer than 640 units (16 * 40).
            if (Vector2.Distance(Self.hero.Position, Position) < 16 * 40)
            {
                ChangeState("walk", true);
            }
        }

        /// <summary>
        /// Fills the single cached PointLight with the current intensity and position and returns
        /// that same instance.
        /// </summary>
        public Penumbra.Light GetLight()
        {
            light.Color = new Color(255, 200, 200);
            light.Intensity = lightIntensity;
            light.SetScale = 400;
            light.Enabled = true;
            light.Position = new Vector2(Position.X, Position.Y - 8);
            light.ShadowType = Self.shadowtype;
            return light;
        }

        /// <summary>
        /// Keeps the light's intensity and position in step with the slime, 8 units above Position;
        /// it does nothing when lighting is off.
        /// </summary>
        public void UpdateLight()
        {

            if (!Self.EnableLighting)
            {
                return;
            }

            light.Intensity = lightIntensity;
            light.Position = new Vector2(Position.X, Position.Y - 8);
        }

        protected override void CustomUpdate()
        {
            if (!ded)
            {
                // Eases toward 0.85 while alive and toward 0 after death, 5% per update; from 0,
                // the first step gives 0.0425.
                lightIntensity = MathHelper.Lerp(lightIntensity, 0.85f, 0.05f);
            }
            else
            {
                lightIntensity = MathHelper.Lerp(lightIntensity, 0, 0.05f);
            }
        }

        void UpdateWalk()
        {
            // Plays the step sound only on one tick of the walk cycle and only while visible.
            if (animation.timeCounter == 2 && onScreen)
            {
                SoundManager.PlaySceneSoundFX("Slime andando").setVolume(0.25f);
            }
            if (left)
            {
                Velocity.X = -0.75f;
                // The sprite is unflipped when moving left and mirrored when moving right.
                animation.flip = SpriteEffects.None;
            }
            else
            {
                Velocity.X = 0.75f;
                animation.flip = SpriteEffects.FlipHorizontally;
            }

            if (left)
            {
                // Turn-around checks are skipped when slope tiles lie under the centre or just
                // ahead, so walking up or down slopes does not read as a ledge.
                if (!Self.PointCastSlope(new Point(collisionBounds.Center.X, collisionBounds.Bottom)) && !Self.PointCastSlope(new Point(collisionBounds.Left - 4, collisionBounds.Bottom - 2)))
                {
                    // No ground 7 units ahead and 2 below the feet means a ledge, so turn.
                    if (!Self.PointCast(new Point(collisionBounds.Left - 7, collisionBounds.Bottom + 2)))
                    {
                        left = false;
                    }
                    // Something solid 2 units ahead at mid-height means a wall, so turn.
                    if (Self.PointCast(new Point(collisionBounds.Left - 2, collisionBounds.Center.Y)))
                    {
                        left = false;
                    }
                }

            }
            else
            {
                if(!Self.PointCastSlope(new Point(collisionBounds.Center.X, collisionBounds.Bottom)) && !Self.PointCastSlope(new Point(collisionBounds.Right + 4, collisionBounds.Bottom - 2)))
                {
                    if (!Self.PointCast(new Point(collisionBounds.Right + 7, collisionBounds.Bottom + 2)))
                    {
                        left = true;
                    }
                    if (Self.PointCast(new Point(collisionBounds.Right + 2, collisionBounds.Center.Y)))
                    {
                        left = true;
                    }
                }

            }
        }

        void UpdateHurt()
        {
            // Landing cancels the knockback's horizontal speed.
            if(OnGround)
            {
                Velocity.X = 0;
            }
            if (HP <= 0)
            {
                // Death completes when the hurt animation ends or the slime lands, whichever comes
                // first.
                if (animation.currentAnimation.isFinished || OnGround)
                {
                    // The ded guard spawns the DeathAnimation only once, even if this branch runs
                    // again.
                    if (!ded)
                    {
                        Self.AddObject(new DeathAnimation(Position));
                        ded = true;
                    }
                    kill = true;
                }
            }
            else
            {
                // With HP above zero, walking resumes only after landing and once invulnerability
                // has run out.
                if(OnGround && invulTime <= 0)
                {
                    ChangeState("walk", true);
                }
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            // A hurt (dying) slime does no contact damage.
            if(currentState.name == "hurt")
            {
                return;
            }
            if (otherObject is Hero)
            {
                DamageHero(2, otherObject as Hero);
            }
            base.OnCollide(otherObject);
        }

        /// <summary>
        /// Removes the slime without a drop and leaves a PushableIceBox in its place. The box
        /// copies the slime's position, facing and name.
        /// </summary>
        public void Freeze()
        {
            NoDrop = true;
            this.kill = true;
            chamasChannel.stop();
            SoundManager.PlaySceneSoundFX("Slime congelando", false);
            Self.AddObject(new PushableIceBox(true, Position)
            {
                Position = Position,
                effect = animation.flip,
                name = name
            });
        }

        /// <summary>
        /// Sprays seven globs in sizes 1, 2, 3, 3, 4, 4 and 4 from the slime's position.
        /// </summary>
        void AddParticles()
        {
            Self.AddObject(new FireGlob(1, Position));
            Self.AddObject(new FireGlob(2, Position));
            Self.AddObject(new FireGlob(3, Position));
            Self.AddObject(new FireGlob(3, Position));
            Self.AddObject(new FireGlob(4, Position));
            Self.AddObject(new FireGlob(4, Position));
            Self.AddObject(new FireGlob(4, Position));
        }

        public override bool Hurt(int damage, int invulTime = 0)
        {
            Rectangle bouds = Self.hero.collisionBounds;
            // A zero invulTime means the caller gave none, so the hurt animation's duration is
            // used instead.
            if (invulTime == 0)
            {
                invulTime = animation.animationList["hurt"].animationDuration;
            }
            // Damage applies only while not invulnerable; a rejected hit returns false with
            // nothing changed.
            if (this.invulTime == 0 && currentState.name != "dying")
            {
                this.invulTime = invulTime;

                HP -= damage;

                tintTimer = 10;

                AddParticles();
                // Only a lethal hit enters the hurt state, and only once. A non-lethal hit just
                // plays the damage sound, tints and sprays particles.
                if (HP <= 0)
                {
                    if (currentState.name != "hurt")
                    {
                        ChangeState("hurt", true);
                        SoundManager.PlaySceneSoundFX("Slime morte").setVolume(1);
                        chamasChannel.stop();
                        // Knocks the slime up and away from the hero: a hero centre to the right
                        // gives velocity (-1, -3).
                        if (bouds.Center.X > collisionBounds.Center.X)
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
                }
                else
                {
                    SoundManager.PlaySceneSoundFX("Slime dano").setVolume(1);
                }
                flinchInvulTime = 120;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Fire heals instead of hurting: each fireball restores 1 HP, up to 8.
        /// </summary>
        public void Burn(HeroFireball fireball)
        {
            if(HP < 8)
            {
                HP++;
            }
        }

        public bool GetBurnHurtImmunity(HeroFireball fireball)
        {
            return true;
        }
    }


    /// <summary>
    /// Short-lived fire droplet that is thrown upward and fades out once it hits a tile, a solid
    /// non-Slime object or water.
    /// </summary>
    class FireGlob : DynamicObject 
    {
        bool ded;

        public FireGlob(int size, Vector2 position) : base(null)
        {
            // The size argument picks the texture, and the collision box takes that texture's
            // size.
            this.texture = Loader.LoadTexture("Enemies/glob_fire_" + size, Loader.ContentGroup.LEVEL);
            CalculateSource();

            Position = position;
            // Random launch: horizontal speed in [-1.75, 1.75] and an upward speed between 1 and
            // 3.
            Velocity = new Vector2(RNG.NextFloat(-1.75f, 1.75f), RNG.NextFloat(-3f, -1f));
            position += Velocity * 2;
            collidesWithSolid = true;

            lowPriority = false;
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX() - texture.Width/2, Position.intY() - texture.Height/2, texture.Width, texture.Height);
        }

        public override void Update(GameTime gameTime)
        {
            // Every update shifts vertical velocity by half of gravity's Y, against gravity's
            // direction.
            Velocity.Y -= Physics.gravity.Y / 2;
            if(ded)
            {
                Velocity.X = 0;
                // Once extinguished, the glob stops sliding and loses 0.17 alpha per update. From
                // an alpha of 1 it is removed on the sixth update.
                alpha -= 0.17f;
                if(alpha <= 0)
                {
                    kill = true;
                }
            }
            base.Update(gameTime);
        }

        public override void OnCollide(Engine.Tilemap.Tile tile)
        {
            base.OnCollide(tile);
            ded = true;
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Slimes are excluded, so globs pass through them instead of going out at once.
            if(otherObject.isSolid && !(otherObject is Slime))
            {
                ded = true;
            }
            if(otherObject is WaterArea)
            {
                ded = true;
            }
            base.OnCollide(otherObject);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}
