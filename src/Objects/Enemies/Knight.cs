/*
 * Drives a shielded knight enemy as a state machine: the constructor registers sprite rows, state
 * handlers, sounds and a separate KnightShield object, and the base Update is expected to call the
 * current state's handler each frame. The knight moves from idle to idle2 when the hero enters its
 * view box, walks toward a hero who is too far away, and attacks on a 60-frame countdown when the
 * hero is close. CalculateCollisionBounds places both the body and the shield box each frame. Hurt
 * lets the shield absorb hits, and UpdateHurt removes the knight and its shield together and
 * scatters armour particles.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core.Particles;
using MelneTia.Objects.Particles;
using MelneTia.Scenes;
using MelneTia.Core;
namespace MelneTia.Objects.Enemies
{
    /// <summary>
    /// Enemy with 8 HP whose front is covered by a separate shield object, so hits only land from
    /// behind, from above or below the shield, or during recovery.
    /// </summary>
    class Knight : Enemy
    {
        /// <summary>
        /// Owned by this knight: created and added to the scene in the constructor, positioned in
        /// CalculateCollisionBounds and killed in UpdateHurt.
        /// </summary>
        Object2D shield;

        /// <summary>
        /// Hitbox of the sword swing in world space. UpdateAttack clears it every frame, so it
        /// exists only on the frames that rebuild it.
        /// </summary>
        Rectangle attackBounds;

        /// <summary>
        /// Frames left before the next swing. It counts down only in idle2 and is reset to 60 when
        /// an attack starts.
        /// </summary>
        int attackCounter = 60;
        /// <summary>
        /// Frames left walking backwards away from a ledge. It is set to a random 80–140 in
        /// UpdateWalk and counts down there.
        /// </summary>
        int retreatCounter;

        /// <summary>
        /// GetPrefix has to be static because it runs inside the base constructor call, before any
        /// instance member can be used.
        /// </summary>
        public Knight(bool inverted) : base(null, new Animation(Loader.LoadTexture(GetPrefix() + "knight")))
        {
            #region Animations
            // Sheet rows: idle starts at y 0, idle2 at 180 and walk at 270. The attack rows start
            // at 360 and are 128 px tall, recover sits 256 below attack, and hurt sits 256 below
            // recover.
            animation.AddAnimationC("idle", 90, 90, 32, 7, Animation.LoopType.InfiniteLoop, 0, 0);
            animation.AddAnimationC("idle2", 90, 90, 8, 7, Animation.LoopType.InfiniteLoop, 0, 90 * 2);
            animation.AddAnimationC("walk", 90, 90, 12, 7, Animation.LoopType.InfiniteLoop, 0, 90 * 3);
            // The attack and recover frames are larger (228×128) than the 90×90 body frames, and
            // the trailing 30, -19 offsets line them up with the smaller frames.
            animation.AddAnimationC("attack", 114 * 2, 64 * 2, 14, 7, Animation.LoopType.FixedLastFrame, 0, 90 * 4, 30, -19);
            animation.AddAnimationC("recover", 114 * 2, 64 * 2, 12, 7, Animation.LoopType.FixedLastFrame, 0, 64 * 2 * 2 + 90 * 4, 30, -19);
            animation.AddAnimationC("hurt", 98, 90, 1, 36, Animation.LoopType.FixedLastFrame, 0, 64 * 2 * 4 + 90 * 4);
            #endregion

            #region States
            AddState("idle", UpdateIdle);
            AddState("idle2", UpdateIdle2);
            AddState("walk", UpdateWalk);
            AddState("attack", UpdateAttack);
            AddState("recover", UpdateRecover);
            AddState("hurt", UpdateHurt);
            // A new knight starts passive and waits in idle until the hero enters its view box.
            ChangeState("idle");
            #endregion

            HP = 8;
            // The shield is solid so the hero bumps into it, and it does not collide with solids
            // so that terrain never pushes it away from the knight.
            shield = new KnightShield();
            shield.isSolid = true;
            shield.collidesWithSolid = false;
            Sandbox.Self.AddObject(shield);


            SoundManager.CreateSound("Cavaleiro passo 1", "Content/Sound/Level 7/Cavaleiro passo 1.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Cavaleiro passo 2", "Content/Sound/Level 7/Cavaleiro passo 2.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Cavaleiro passo 3", "Content/Sound/Level 7/Cavaleiro passo 3.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Cavaleiro passo 4", "Content/Sound/Level 7/Cavaleiro passo 4.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Cavaleiro ataque", "Content/Sound/Level 7/Cavaleiro ataque.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Cavaleiro morte", "Content/Sound/Level 7/Cavaleiro morte.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            // Inverted knights start facing left. The flip also decides the view box, the walk
            // direction and the side of the shield.
            if (inverted)
            {
                animation.flip = SpriteEffects.FlipHorizontally;

            }
        }

        /// <summary>
        /// World 11 uses the beach variant of the sprite sheet. AddParticles makes the same choice
        /// for the debris textures.
        /// </summary>
        static string GetPrefix()
        {
            if(Sandbox.Self.nextWorld == 11)
            {
                return "Enemies/beach_";
            }
            return "Enemies/";
        }

        /// <summary>
        /// Spawns seven armour pieces around the body bounds (helm, two shoulders, two arms, two
        /// legs). Each gets a random sideways and upward launch, gravity of 0.07, a fade of 0.02
        /// per step and a small tilt, and all go on particle layer 3.
        /// </summary>
        void AddParticles()
        {
            List<Particle> particles = new List<Particle>();
            if (Sandbox.Self.nextWorld != 11)
            {
                particles.Add(new Particle(Loader.LoadTexture("Particles/knight_helm"), new Vector2(collisionBounds.Center.X, collisionBounds.Top + 8)));
                particles.Add(new Particle(Loader.LoadTexture("Particles/knight_shoulder"), new Vector2(collisionBounds.Center.X - 20, collisionBounds.Top + 24)));
                particles.Add(new Particle(Loader.LoadTexture("Particles/knight_shoulder"), new Vector2(collisionBounds.Center.X + 20, collisionBounds.Top + 24)));
                particles.Add(new Particle(Loader.LoadTexture("Particles/knight_arm"), new Vector2(collisionBounds.Left, collisionBounds.Center.Y)));
                particles.Add(new Particle(Loader.LoadTexture("Particles/knight_arm"), new Vector2(collisionBounds.Right, collisionBounds.Center.Y)));
                particles.Add(new Particle(Loader.LoadTexture("Particles/knight_leg"), new Vector2(collisionBounds.Center.X - 10, collisionBounds.Bottom - 8)));
                particles.Add(new Particle(Loader.LoadTexture("Particles/knight_leg"), new Vector2(collisionBounds.Center.X + 10, collisionBounds.Bottom - 8)));
            }
            else
            {
                particles.Add(new Particle(Loader.LoadTexture("Particles/beach_knight_helm"), new Vector2(collisionBounds.Center.X, collisionBounds.Top + 8)));
                particles.Add(new Particle(Loader.LoadTexture("Particles/beach_knight_shoulder"), new Vector2(collisionBounds.Center.X - 20, collisionBounds.Top + 24)));
                particles.Add(new Particle(Loader.LoadTexture("Particles/beach_knight_shoulder"), new Vector2(collisionBounds.Center.X + 20, collisionBounds.Top + 24)));
                particles.Add(new Particle(Loader.LoadTexture("Particles/beach_knight_arm"), new Vector2(collisionBounds.Left, collisionBounds.Center.Y)));
                particles.Add(new Particle(Loader.LoadTexture("Particles/beach_knight_arm"), new Vector2(collisionBounds.Right, collisionBounds.Center.Y)));
                particles.Add(new Particle(Loader.LoadTexture("Particles/beach_knight_leg"), new Vector2(collisionBounds.Center.X - 10, collisionBounds.Bottom - 8)));
                particles.Add(new Particle(Loader.LoadTexture("Particles/beach_knight_leg"), new Vector2(collisionBounds.Center.X + 10, collisionBounds.Bottom - 8)));
            }
            
            foreach(Particle p in particles)
            {
                // The y range -1.75 to -0.75 is always negative, so every piece first flies upward
                // and then falls under the 0.07 acceleration.
                p.velocity = RNG.NextVector2(-1.5f, 1.5f, -1.75f, -0.75f);
                p.acceleration = new Vector2(0, 0.07f);
                p.alphaDecay = 0.02f;
                p.rotation = RNG.NextFloat(-0.2f, 0.2f);
                Sandbox.Self.particleLayers[3].AddSimpleParticle(p);
            }
        }

        /// <summary>
        /// The hurt state holds the knight still until its single 36-tick frame has finished. It
        /// then removes the knight and its shield in the same frame so that the shield never floats
        /// on its own.
        /// </summary>
        void UpdateHurt()
        {
            Velocity.X = 0;
            if (animation.currentAnimation.isFinished)
            {
                kill = true;
                shield.kill = true;
                Sandbox.Self.AddObject(new DeathAnimation(collisionBounds.Center.ToVector2(), 1f));
                AddParticles();
            }
        }

        /// <summary>
        /// The knight stands still and watches a 420×90 box that starts at its Position.Y. Facing
        /// left, the box spans x-300 to x+120; facing right, it spans x-60 to x+360. Most of the
        /// box therefore lies in front of the knight.
        /// </summary>
        void UpdateIdle()
        {
            Velocity.X = 0;
            Rectangle detectionZone = new Rectangle();
            if(animation.flip == SpriteEffects.FlipHorizontally)
            {
                detectionZone = new Rectangle(ExtensionMethods.intX(Position) - 300, ExtensionMethods.intY(Position), 420, 90);
            }
            else
            {
                detectionZone = new Rectangle(ExtensionMethods.intX(Position) - 60, ExtensionMethods.intY(Position), 420, 90);
            }
            if (detectionZone.Intersects(Sandbox.Self.hero.collisionBounds))
            {
                ChangeState("idle2");
            }
        }

        /// <summary>
        /// The engaged stand: it turns toward the hero, runs down attackCounter, and chooses
        /// between closing in and swinging.
        /// </summary>
        void UpdateIdle2()
        {
            Velocity.X = 0;
            //turning around
            if (Sandbox.Self.hero.collisionBounds.Right < collisionBounds.Left)
            {
                animation.flip = SpriteEffects.FlipHorizontally;
            }
            if(Sandbox.Self.hero.collisionBounds.Left > collisionBounds.Right)
            {
                animation.flip = SpriteEffects.None;
            }
            // The countdown also runs on frames that switch to walk and is not reset there. A
            // knight that walks back into range with the counter already at zero swings at once.
            attackCounter--;

            // Beyond 120 px between centres the knight walks closer; within it, the knight swings
            // once the countdown reaches zero.
            if (MathHelper.Distance(collisionBounds.Center.X, Sandbox.Self.hero.collisionBounds.Center.X) > 120)
            {
                ChangeState("walk");
            }
            else
            {
                if (attackCounter <= 0)
                {
                    ChangeState("attack");
                    attackCounter = 60;
                }
            }
        }

        /// <summary>
        /// Walks toward the facing side at 0.75 px per frame, backs off from ledges, and returns to
        /// idle when the hero is nearer than 90 or farther than 500.
        /// </summary>
        void UpdateWalk()
        {
            Velocity.X = animation.flippedHorizontally ? -0.75f : 0.75f;
            // Footsteps play only on screen, on two fixed ticks of the walk cycle, each choosing a
            // step sound by number.
            if (onScreen)
            {
                if (animation.timeCounter == 1)
                {
                    SoundManager.PlaySceneSoundFX("Cavaleiro passo " + RNG.NextInt(1, 5)).setVolume(0.7f);
                }
                if (animation.timeCounter == 42)
                {
                    SoundManager.PlaySceneSoundFX("Cavaleiro passo " + RNG.NextInt(1, 5)).setVolume(0.7f);
                }
            }
            // Probes 2 px beyond the leading foot and 2 px below it. If that point is not solid,
            // the knight is at a ledge and starts a retreat of 80–140 frames.
            if (Velocity.X < 0 && !Sandbox.Self.PointCast(new Point(collisionBounds.Left - 2, collisionBounds.Bottom + 2)))
            {
                retreatCounter = RNG.NextInt(80, 140);
            }
            if (Velocity.X > 0 && !Sandbox.Self.PointCast(new Point(collisionBounds.Right + 2, collisionBounds.Bottom + 2)))
            {
                retreatCounter = RNG.NextInt(80, 140);
            }

            // During a retreat the velocity is reversed and the walk plays backwards, so the
            // knight backs away while still facing the hero.
            if (retreatCounter > 0)
            {
                animation.invertAnimation = true;
                retreatCounter--;
                Velocity.X *= -1;
            }
            else
            {
                animation.invertAnimation = false;
            }

            // Dropping to idle inside 90 px usually leads straight back to idle2, because the hero
            // is then inside the view box.
            if (!ExtensionMethods.Between(MathHelper.Distance(collisionBounds.Center.X, Sandbox.Self.hero.collisionBounds.Center.X), 90, 500))
            {
                ChangeState("idle");
            }
        }

        /// <summary>
        /// Swing hitboxes: frame 9 is a 120 px tall strike, and frames 10–12 are a 24 px low sweep
        /// along the ground. Each frame the hero overlaps one, Hero.Hurt is called with 4.
        /// </summary>
        void UpdateAttack()
        {
            attackBounds = Rectangle.Empty;
            // The camera shake and hitbox apply on every tick of frame 9. The timeCounter check
            // limits the swing sound to a single tick of it.
            if (animation.currentFrame == 9)
            {
                if(animation.timeCounter == 63)
                {
                    SoundManager.PlaySceneSoundFX("Cavaleiro ataque").setVolume(0.7f);
                }
                Sandbox.Self.cameraManager.ShakeCamera(10, 2);
                CalculateAttackBounds(true);
            }

            if(animation.currentFrame >= 10 && animation.currentFrame <= 12)
            {
                CalculateAttackBounds(false);
            }

            if (attackBounds.Intersects(Sandbox.Self.hero.collisionBounds))
            {
                Sandbox.Self.hero.Hurt(4, attackBounds);
            }

            if (animation.currentAnimation.isFinished)
            {
                ChangeState("recover");
                // Clearing again after switching keeps a stale box from lingering into recover.
                attackBounds = Rectangle.Empty;
            }
        }

        /// <summary>
        /// Recover leaves the shield box empty (see CalculateCollisionBounds), so this is the
        /// opening in which the knight can be hit from the front.
        /// </summary>
        void UpdateRecover()
        {
            if (animation.currentAnimation.isFinished)
            {
                ChangeState("idle2");
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Touching the knight's body costs the hero 2.
            if (otherObject is Hero)
            {
                (otherObject as Hero).Hurt(2, collisionBounds);
            }
            base.OnCollide(otherObject);
        }

        /// <summary>
        /// Hits whose source rectangle touches the shield box do nothing, including the tint. HP
        /// must fall below zero before the knight dies: from 8, two 4-damage hits leave 0, and a
        /// third sends it to hurt.
        /// </summary>
        public override bool Hurt(int damage, Rectangle source, int invulTime = 0)
        {
            if(shield.collisionBounds.Intersects(source))
            {
                return false;
            }
            if(this.invulTime > 0)
            {
                return false;
            }
            // The incoming invulTime defaults to 0, so a plain call leaves the knight open to the
            // very next hit.
            this.invulTime = invulTime;
            HP -= damage;
            tintTimer = 10;
            if(HP < 0)
            {
                ChangeState("hurt");
                SoundManager.PlaySceneSoundFX("Cavaleiro morte");
            }
            return false;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            // From frame 9 of the attack the body narrows from 50 to 16 px wide. The early return
            // also skips the shield update, so the shield keeps the box from the previous frame.
            if(animation.Is("attack") && animation.currentFrame >= 9)
            {
                collisionBounds = new Rectangle(ExtensionMethods.intX(Position), ExtensionMethods.intY(Position) + 12, 16, 65).CenterOnTopLeft();
                return;
            }
            collisionBounds = new Rectangle(ExtensionMethods.intX(Position), ExtensionMethods.intY(Position) + 12, 50, 65).CenterOnTopLeft();

            if (currentState.name != "recover")
            {
                // The 8 px wide shield is mirrored about Position.X: its near edge is 30 px to the
                // right, or, facing left, it spans -38 to -30. It starts 20 px above Position.Y
                // and is 60 tall.
                shield.collisionBounds = new Rectangle(ExtensionMethods.intX(Position) + (animation.flippedHorizontally ? -38 : 30), ExtensionMethods.intY(Position) - 20, 8, 60);
            }
            else
            {
                shield.collisionBounds = Rectangle.Empty;
            }
            
        }
        
        /// <summary>
        /// Builds an 84 px wide box just in front of the body, with its bottom level with the
        /// body's bottom. With Bottom 300, a high strike spans y 180–300 and a low sweep spans y
        /// 276–300.
        /// </summary>
        void CalculateAttackBounds(bool high)
        {
            int height = high ? 120 : 24;
            if(animation.flippedHorizontally)
            {
                attackBounds = new Rectangle(collisionBounds.Left - 84, collisionBounds.Bottom - height, 84, height);
            }
            else
            {
                attackBounds = new Rectangle(collisionBounds.Right, collisionBounds.Bottom - height, 84, height);
            }
        }

        
    }
}
