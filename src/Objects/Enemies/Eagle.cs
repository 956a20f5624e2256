/*
 * Runs an enemy that hovers near the hero, dives to snatch them, carries them off and then drops
 * them with damage. Its states live in Enemy's state table, and each frame the current state
 * method sets velocity from the shared swoopCounter, sinCounter, swoopY and targetPosition.
 * Initialize adds a companion EagleMarker to the scene. Update clears the marker's area each
 * frame, and carry copies the hero's bounds into it, so a solid hit on the marker calls
 * HeroHitStuff and releases the hero. ReleaseHero restores the hero's gravity and control and
 * deals the drop damage.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using MelneTia.Engine.Core;
using MelneTia.Objects.GameObjects;

namespace MelneTia.Objects.Enemies
{
    class Eagle : Enemy
    {
        /// <summary>
        /// Point that fly and carry steer toward; a new one is chosen whenever the eagle is outside
        /// the 2 to 300 pixel range from it.
        /// </summary>
        Vector2 targetPosition = new Vector2();
        /// <summary>
        /// Frame counter shared by several states: time spent near the target in fly and carry (300
        /// ends them), hover time in wait (60) and dive progress (30 to descend, 60 to finish);
        /// state changes reset it.
        /// </summary>
        int swoopCounter;
        /// <summary>
        /// Phase for the vertical sine bob; it grows by 0.05 a frame, so one full bob takes about
        /// 126 frames.
        /// </summary>
        float sinCounter;
        /// <summary>
        /// Height the dive started from, which the eagle climbs back to after a dive or a grab.
        /// </summary>
        float swoopY;

        CustomMarker heroArea;
        bool holdsHero;
        /// <summary>
        /// Set for an eagle spawned for the tornado event; its death is reported to
        /// MassacreEventAchievement.
        /// </summary>
        bool _tornadoEnemy;

        /// <summary>
        /// GetPrefix is static because it runs inside the base constructor call, before the
        /// instance exists; it picks the texture variant from the next world.
        /// </summary>
        public Eagle(bool tornadoEnemy = false) : base(null, new Animation(Loader.LoadTexture(GetPrefix() + "eagle", Loader.ContentGroup.LEVEL)))
        {
            animation.AddAnimationC("idle", 84, 82, 1, 6, Animation.LoopType.FixedLastFrame);
            animation.AddAnimationC("fly", 84, 82, 8, 6, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("wait", 84, 82, 8, 6, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("dive", 84, 82, 1, 6, Animation.LoopType.FixedLastFrame, 0, 82);
            animation.AddAnimationC("carry", 84, 82, 6, 6, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("hurt", 84, 82, 1, 18, Animation.LoopType.FixedLastFrame, 84, 82);

            AddState("idle", UpdateIdle);
            AddState("fly", UpdateFly);
            AddState("dive", UpdateDive);
            AddState("carry", UpdateCarry);
            AddState("hurt", UpdateHurt);
            AddState("wait", UpdateWait);
            // Starts idle, so the eagle stays still until it shows up on camera.
            ChangeState("idle");

            // Flies freely with no gravity and no solid collision, so only the state methods move
            // it.
            ApplyGravity = false;
            collidesWithSolid = false;
            isSolid = false;

            _tornadoEnemy = tornadoEnemy;

            SoundManager.CreateSound("Aguia dano", "Content/Sound/Level 5/Aguia dano.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Aguia atacando", "Content/Sound/Level 5/Aguia atacando.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            HP = 2;
        }

        public override void Initialize()
        {
            // The marker is a separate scene object so it can test the carried hero's bounds
            // against solid tiles and objects; OnDestroy kills it together with the eagle.
            heroArea = new EagleMarker(this);
            Sandbox.Self.AddObject(heroArea);
            base.Initialize();
        }

        static string GetPrefix()
        {
            if (Sandbox.Self.nextWorld == 11)
                return "Enemies/beach_";
            else
                return "Enemies/";
        }

        public override void Update(GameTime gameTime)
        {
            // Cleared before the state update, so the marker holds an area only on frames where
            // UpdateCarry sets it from the carried hero.
            heroArea.area = Rectangle.Empty;
            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            // A 32 by 40 box centred on Position.
            collisionBounds = new Rectangle((int)Position.X - 16, (int)Position.Y - 20, 32, 40);
        }

        void UpdateIdle()
        {
            // Enemy.Update recomputes collisionBounds before running this state, so this test uses
            // the current frame's box.
            if (Sandbox.Self.camera.GetCameraBounds().Intersects(collisionBounds))
                ChangeState("fly");
        }

        void UpdateFly()
        {
            // FlipHorizontally marks the eagle as facing right; it comes from the last horizontal
            // velocity.
            animation.flip = (Velocity.X > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
            sinCounter += 0.05f;
            // Beyond 600 pixels from the hero it only resets the counter and keeps its previous
            // velocity.
            if (Vector2.Distance(Sandbox.Self.hero.Position, Position) > 600)
                swoopCounter = 0;
            else
            {
                // Outside the 2 to 300 pixel range, a new target is picked 150 pixels above the
                // hero and 90 to 130 pixels to one side: left of the hero when facing right, right
                // of the hero otherwise. Inside the range the counter runs, and at 300 frames the
                // eagle switches to wait.
                if (!Vector2.Distance(Position, targetPosition).Between (2, 300))
                {
                    targetPosition.X = Sandbox.Self.hero.Position.X + (animation.flip == SpriteEffects.FlipHorizontally ? RNG.NextInt(-130, -90) : RNG.NextInt(90, 130));
                    targetPosition.Y = Sandbox.Self.hero.Position.Y - 150;
                }
                else
                {
                    swoopCounter++;
                    if (swoopCounter >= 300)
                    {
                        ChangeState("wait");
                        swoopCounter = 0;
                    }
                }

                // Moves at 2.25 pixels per update toward the target, plus a sine bob of at most
                // 0.5 on Y.
                Vector2 velocity = targetPosition - Position;
                velocity.Normalize();
                Velocity = velocity * 2.25f;
                Velocity.Y += (float)(Math.Sin(sinCounter) * 0.5);
            }
        }
        /// <summary>
        /// Hovers in place for 60 frames facing the hero, then dives from its current height;
        /// during a cutscene it goes back to fly instead.
        /// </summary>
        void UpdateWait()
        {
            sinCounter += 0.05f;
            swoopCounter++;

            Velocity = Vector2.Zero;
            Velocity.Y += (float)(Math.Sin(sinCounter) * 0.5);
            // Facing is set here because the dive reads its direction from flip, so the dive heads
            // toward the hero.
            animation.flip = (Sandbox.Self.hero.Position.X > Position.X ? SpriteEffects.FlipHorizontally : SpriteEffects.None);

            if (swoopCounter > 60)
            {
                if (!Engine.Core.CutSceneManager.onCutScene)
                {
                    ChangeState("dive");
                    swoopCounter = 0;
                    // Stores the start height for both the descent and the later climb back.
                    swoopY = Position.Y;
                }
                else
                {
                    ChangeState("fly");
                    swoopCounter = 0;
                    targetPosition = new Vector2(Position.X + 30 * Velocity.X, swoopY);
                    Velocity = Vector2.Zero;
                }
            }
        }

        void UpdateDive()
        {
            // Moves 4 pixels a frame toward the side the eagle faced when wait ended.
            Velocity.X = (animation.flip == SpriteEffects.FlipHorizontally ? 4f : -4f);
            // For frames 0 to 30, Y is set directly to swoopY plus Tween.SineEaseOut of the
            // counter with 0, 150 and 30, a drop of up to 150 pixels. Frames 31 to 59 glide level,
            // and frame 60 returns to fly.
            if (swoopCounter <= 30)
            {
                Position.Y = swoopY + (float)Tween.SineEaseOut(swoopCounter, 0, 150, 30);
            }
            else if (swoopCounter < 60)
            {
                Velocity.Y = 0;
            }
            else
            {
                ChangeState("fly");
                swoopCounter = 0;
                // Targets 120 pixels ahead (30 times the horizontal speed of 4) at the dive's
                // start height, so the eagle climbs back out of the dive.
                targetPosition = new Vector2(Position.X + 30 * Velocity.X, swoopY);
                Velocity = Vector2.Zero;
            }
            swoopCounter++;
        }
        /// <summary>
        /// Uses the same steering as fly while holding the hero. The carry ends and ReleaseHero
        /// drops and hurts the hero when the eagle leaves the 2 to 300 range (by reaching the
        /// target or drifting too far), or after 300 frames inside it.
        /// </summary>
        void UpdateCarry()
        {
            animation.flip = (Velocity.X > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
            sinCounter += 0.05f;
            if (Vector2.Distance(Sandbox.Self.hero.Position, Position) > 600)
                swoopCounter = 0;
            else
            {
                if (!Vector2.Distance(Position, targetPosition).Between(2, 300))
                {
                    targetPosition.X = Sandbox.Self.hero.Position.X + (animation.flip == SpriteEffects.FlipHorizontally ? RNG.NextInt(-130, -90) : RNG.NextInt(90, 130));
                    targetPosition.Y = Sandbox.Self.hero.Position.Y - 150;
                    ChangeState("fly");
                    ReleaseHero();
                }
                else
                {
                    swoopCounter++;
                    if (swoopCounter >= 300)
                    {
                        ChangeState("wait");
                        swoopCounter = 0;
                        ReleaseHero();
                    }
                    else
                    {
                        Vector2 velocity = targetPosition - Position;
                        velocity.Normalize();
                        Velocity = velocity * 2.25f;
                        Velocity.Y += (float)(Math.Sin(sinCounter) * 0.5);
                        if (holdsHero)
                        {
                            // Pins the hero 8 pixels toward the facing side and 12 below the
                            // eagle, with gravity off so the hero does not fall between frames.
                            // The fresh bounds go to the marker for solid checks.
                            Sandbox.Self.hero.Position = Position + new Vector2(animation.flip == SpriteEffects.FlipHorizontally ? 8 : -8, 12);
                            Sandbox.Self.hero.Velocity = Vector2.Zero;
                            Sandbox.Self.hero.ApplyGravity = false;
                            Sandbox.Self.hero.CalculateCollisionBounds();
                            heroArea.area = Sandbox.Self.hero.collisionBounds;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sinks at 0.5 per frame while the hurt clip plays; a dead eagle also fades by 0.01 alpha
        /// a frame. When the clip finishes, it flies again if HP remains; at zero HP it spawns a
        /// death animation and flags itself for removal.
        /// </summary>
        void UpdateHurt()
        {
            Velocity = Vector2.Zero;
            Velocity.Y = 0.5f;
            if (HP <= 0)
                animation.alpha -= 0.01f;
            if (animation.currentAnimation.isFinished)
            {
                if(HP > 0)
                    ChangeState("fly");
                else
                {
                    if (_tornadoEnemy)
                    {
                        MassacreEventAchievement.KilledEventEnemy();
                    }
                    Sandbox.Self.AddObject(new DeathAnimation(Position, 1, false));
                    kill = true;
                }
            }
        }

        /// <summary>
        /// Acts only while holding the hero: it restores gravity, unlocks control and deals 2
        /// damage taken from the eagle's bounds.
        /// </summary>
        void ReleaseHero()
        {
            if (holdsHero)
            {
                holdsHero = false;
                Sandbox.Self.hero.ApplyGravity = true;
                Sandbox.Self.hero.UnlockHero();
                Sandbox.Self.hero.Hurt(2, collisionBounds, false, false, 1f, "", false, false);
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            // A dive that touches a hero who is not ethereal, outside cutscenes, becomes a grab:
            // the hero is locked and the eagle heads for a point 120 pixels ahead at swoopY.
            if(currentState.name == "dive" && otherObject is Hero && !(otherObject as Hero).ethereal && !Engine.Core.CutSceneManager.onCutScene)
            {
                ChangeState("carry");
                holdsHero = true;
                swoopCounter = 0;
                targetPosition = new Vector2(Position.X + 30 * Velocity.X, swoopY);
                Velocity = Vector2.Zero;
                Sandbox.Self.hero.LockHero();
            }
            // Contact damage applies in every state except dive and hurt, so a diving eagle grabs
            // instead of hitting.
            if (currentState.name != "dive" && currentState.name != "hurt" && otherObject is Hero)
                (otherObject as Hero).Hurt(2, collisionBounds, true, false, 1f, "", false, false);
            base.OnCollide(otherObject);
        }

        public override void OnDestroy()
        {
            heroArea.kill = true;
            base.OnDestroy();
        }

        /// <summary>
        /// Called by EagleMarker when the carried hero touches something solid.
        /// </summary>
        public void HeroHitStuff()
        {
            ReleaseHero();
        }

        /// <summary>
        /// Hits are ignored while already hurt. A zero invulTime argument defaults to the hurt
        /// clip's duration. Damage lands only when the current invulnerability has run out and HP
        /// is positive, and it starts a 10-frame tint that Enemy.Draw fades out. A hit during a
        /// carry drops the hero first.
        /// </summary>
        public override bool Hurt(int damage, int invulTime = 0)
        {
            if (currentState.name == "hurt") return false;
            Rectangle other = Sandbox.Self.hero.collisionBounds;
            if (invulTime == 0)
                invulTime = animation.animationList["hurt"].animationDuration;
            if (this.invulTime == 0 && HP > 0)
            {
                this.invulTime = invulTime;
                HP -= damage;
                tintTimer = 10;
                if (currentState.name != "hurt")
                {
                    if (holdsHero)
                        ReleaseHero();
                    SoundManager.PlaySceneSoundFX("Aguia dano", false).setVolume(0.7f);
                    ChangeState("hurt");
                }
                return true;
            }
            return false;
        }
    }
}
