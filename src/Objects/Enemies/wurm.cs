/*
 * A burrowing worm anchored at initialPosition: the head moves freely, while twelve body segments
 * are placed each tick along a Catmull-Rom curve from the anchor to the head. It stays burrowed
 * until the hero comes within 200 px of the anchor, then rises. After that it cycles between idle
 * (360 ticks hovering and aiming), prepareAttack (backing off, then holding) and attack (charging
 * along facingDirection). When the charge carries it past 170 px it slows and returns to idle.
 * Update keeps the head within 180 px of the anchor. At zero HP the dead state removes the head
 * and then segments in turn, dropping coins. The idle and attack sound is faded in and out as the
 * worm enters and leaves the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Scenes;
using FMOD;

namespace MelneTia.Objects.Enemies
{
    sealed class Wurm : Enemy
    {
        /// <summary>
        /// Segments listed from the head outward; each is built with the previous one (or the head)
        /// as its parent, and only the last gets the extra true flag.
        /// </summary>
        List<WurmPart> wurmParts = new List<WurmPart>();

        Vector2 initialPosition;

        int counterIntro;
        int counterPrepareAttack;
        int counterIdle;
        int counterBackIdle;

        int counterBeginDead;
        int counterDeadParts;

        float idleVariation = 0;

        /// <summary>
        /// Kept so Update can fade the idle/attack sound and Hurt can stop it.
        /// </summary>
        Channel attackChannel;

        /// <summary>
        /// Unit direction the head points in; it sets the charge direction and also bends the body
        /// curve near the head.
        /// </summary>
        Vector2 facingDirection;

        /// <summary>
        /// Charge speed, eased toward 12 while charging and toward 0 past the 170 px limit.
        /// </summary>
        float attackVelocity;

        public Wurm(Vector2 position) : base(null, new Animation(Loader.LoadTexture("Enemies/wurm", Loader.ContentGroup.LEVEL)))
        {
            position.X += 16;
            this.Position = position;
            initialPosition = position;

            // These stacked 32 px offsets are only starting positions; while HP is above zero,
            // Update overwrites every segment's position each tick.
            wurmParts.Add(new WurmPart(this, position + new Vector2(0, 32)));
            wurmParts.Add(new WurmPart(wurmParts.Last(), wurmParts.Last().Position + new Vector2(0, 32)));
            wurmParts.Add(new WurmPart(wurmParts.Last(), wurmParts.Last().Position + new Vector2(0, 32)));
            wurmParts.Add(new WurmPart(wurmParts.Last(), wurmParts.Last().Position + new Vector2(0, 32)));
            wurmParts.Add(new WurmPart(wurmParts.Last(), wurmParts.Last().Position + new Vector2(0, 32)));
            wurmParts.Add(new WurmPart(wurmParts.Last(), wurmParts.Last().Position + new Vector2(0, 32)));
            wurmParts.Add(new WurmPart(wurmParts.Last(), wurmParts.Last().Position + new Vector2(0, 32)));
            wurmParts.Add(new WurmPart(wurmParts.Last(), wurmParts.Last().Position + new Vector2(0, 32)));
            wurmParts.Add(new WurmPart(wurmParts.Last(), wurmParts.Last().Position + new Vector2(0, 32)));
            wurmParts.Add(new WurmPart(wurmParts.Last(), wurmParts.Last().Position + new Vector2(0, 32)));
            wurmParts.Add(new WurmPart(wurmParts.Last(), wurmParts.Last().Position + new Vector2(0, 32)));
            wurmParts.Add(new WurmPart(wurmParts.Last(), wurmParts.Last().Position + new Vector2(0, 32), true));

            animation.AddAnimationC("enterrada", 60, 60, 5, 6, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("intro", 60, 60, 1, 6, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("prepareAttack", 60, 60, 5, 6, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("attack", 60, 60, 1, 6, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("idle", 60, 60, 5, 6, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("dead", 60, 60, 1, 6, Animation.LoopType.InfiniteLoop);

            // Pivot for the head's rotation inside its 60x60 frame.
            animation.origin = new Vector2(30, 40);

            // Movement comes only from the states and the clamp in Update; the worm ignores solids
            // and gravity.
            collidesWithSolid = false;

            AddState("enterrada", this.UpdateBurrow);
            AddState("intro", this.UpdateIntro);
            AddState("idle", this.UpdateIdle);
            AddState("prepareAttack", this.UpdatePrepareAttack);
            AddState("attack", this.UpdateAttack);
            AddState("dead", this.UpdateDead);

            ApplyGravity = false;

            ChangeState("enterrada", true);
            averageGoldDrop = 12;
            HP = 6;

            SoundManager.CreateSound("Verme_show", "Content/Sound/Level 4/Verme_show.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Verme_clap", "Content/Sound/Level 4/Verme_clap.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Verme idle and attack", "Content/Sound/Level 4/Verme idle and attack.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            this.spriteLayer = 1;
        }

        void UpdateDead()
        {

            // Worked timing with 12 segments: the first 15 ticks hold still and set the counter to
            // 84. On the next tick the head is hidden with a death animation and a coin.
            int deathTimer = 7;
            Velocity = Vector2.Zero;
            if (counterBeginDead++ < 15)
            {
                counterDeadParts = this.wurmParts.Count * deathTimer;
                return;
            }

            // The comparison uses the value before the decrement; the two branches below use the
            // value after it.
            if (counterDeadParts-- == this.wurmParts.Count * deathTimer)
            {
                animation.visible = false;
                Sandbox.Self.AddObject(new DeathAnimation(this.Position, 1, false));
				// Coins fly up and sideways: horizontal speed in [-3, 3] and vertical speed
				// between -1 and -2.5.
				Sandbox.Self.AddObject(new Objects.GameObjects.Coin(true) { Velocity = new Vector2(RNG.NextFloat(-3, 3), RNG.NextFloat(-1, -2.5f)), Position = this.Position });
            }

            else if (counterDeadParts < deathTimer)
            {
                kill = true;
            }
            else if (counterDeadParts % deathTimer == 0) {
                wurmParts[counterDeadParts / deathTimer].visible = false;
                Sandbox.Self.AddObject(new DeathAnimation(wurmParts[counterDeadParts / deathTimer].Position, 1, false));
				Sandbox.Self.AddObject(new Objects.GameObjects.Coin(true) { Velocity = new Vector2(RNG.NextFloat(-3, 3), RNG.NextFloat(-1, -2.5f)), Position = wurmParts[counterDeadParts / deathTimer].Position });
            }
        }

        void UpdateBurrow()
        {
            VerifyClapSound();

            // Eases the head back to the anchor by 2% of the gap per tick.
            Position = Vector2.Lerp(Position, this.initialPosition, 0.02f);
            // The trigger distance is measured from the anchor, not from the head.
            float d = Vector2.Distance(Sandbox.Self.hero.Position, this.initialPosition);

            this.facingDirection = new Vector2(0, -1);
            if (d < 200)
            {
                ChangeState("intro", true);
                this.counterIntro = 0;
            }
        }

        void UpdateIntro()
        {
            // Eases vertical speed toward -8 (upward) for about 90 ticks. The intro sound plays on
            // the second tick, and only if the worm is on screen.
            Velocity.Y = MathHelper.Lerp(Velocity.Y, -8, 0.15f);
            this.facingDirection = new Vector2(0, -1);
            if (this.counterIntro == 1 && onScreen)
                SoundManager.PlaySceneSoundFX("Verme_show", false);
            if (++this.counterIntro > 90)
            {
                ChangeState("idle", true);
                // 2.5 is the starting phase for the idle hover circle; the attack state sets the
                // same value when it returns to idle.
                idleVariation = 2.5f;
            }
        }

        /// <summary>
        /// Plays the clap when the animation's time counter is at 6 and the worm is on screen.
        /// </summary>
        void VerifyClapSound()
        {
            if (onScreen && animation.timeCounter == 6)
                SoundManager.PlaySceneSoundFX("Verme_clap", false).setVolume(0.66f);
        }

        public override void OnCollide(Object2D otherObject)
        {
            base.OnCollide(otherObject);
            if (HP <= 0)
                return;
            if (otherObject is Hero)
            {
                // A dead worm deals no contact damage; the head deals 4 while charging and 2
                // otherwise.
                if (currentState.name == "attack")
                    Sandbox.Self.hero.Hurt(4, collisionBounds, true);
                else
                    Sandbox.Self.hero.Hurt(2, collisionBounds, true);
            }

            base.OnCollide(otherObject);
        }

        void UpdateIdle()
        {
            VerifyClapSound();

            if ((this.counterIdle++) < 360)
            {
                // The sound starts on the idle state's first tick and is muted if off screen;
                // Update then fades it toward the on-screen level.
                if (this.counterIdle == 1)
                {
                    this.attackChannel = SoundManager.PlaySceneSoundFX("Verme idle and attack", false);
                    if (!onScreen)
                        this.attackChannel.setVolume(0.0f);
                }
                Velocity = Vector2.Zero;
                this.idleVariation += 0.05f;

                this.rotateHead();
                Vector2 facingEnemy = Sandbox.Self.hero.Position - Position;
                facingEnemy.Normalize();
                // Hover target: 100 px above the anchor, pushed 20 px away from the hero, and
                // circling with radius 10 as the phase grows 0.05 per tick. Example: with the hero
                // straight right, the target centre is anchor + (-20, -100).
                Vector2 initialTarget = this.initialPosition + new Vector2(0, -100) + facingEnemy * -20;

                Vector2 target = initialTarget + new Vector2((float)Math.Sin(idleVariation), (float)Math.Cos(this.idleVariation)) * 10;

                // The head moves toward the target at 2 px per tick and snaps onto it once within
                // 2 px.
                if (Vector2.Distance(Position, target) > 2)
                {
                    Vector2 vel = target - Position;
                    vel.Normalize();
                    Position += vel * 2;
                }
                else
                    Position = target;
            }
            else
            {
                ChangeState("prepareAttack", true);
                // The idle counter is reset when the attack returns to idle, not here.
                this.counterBackIdle = 0;
                this.counterPrepareAttack = 0;
            }
        }

        /// <summary>
        /// Turns the head 7% of the way toward the hero on each call. Rotation 0 draws the head
        /// pointing up, so a quarter turn is subtracted to get a world angle and added back
        /// afterwards. The quaternion slerp takes the shorter way around. The resulting unit vector
        /// becomes facingDirection.
        /// </summary>
        void rotateHead()
        {
            Vector2 headDirection = Sandbox.Self.hero.Position - Position;
            headDirection.Normalize();
            float angleInRadiansToTransform = (float)Math.Atan2(headDirection.Y, headDirection.X);

            //initial rotation without be changed
            float spriteRotation = animation.rotation - (float)Math.PI / 2;

            Quaternion initialRot = Quaternion.CreateFromRotationMatrix(Matrix.CreateRotationZ(spriteRotation));
            Quaternion finalRot = Quaternion.CreateFromRotationMatrix(Matrix.CreateRotationZ(angleInRadiansToTransform));

            finalRot = Quaternion.Slerp(initialRot, finalRot, 0.07f);

            Matrix finalMat = Matrix.CreateFromQuaternion(finalRot);
            Vector2 finalVec = Vector2.Transform(Vector2.UnitX, finalMat);

            float cachedHeadRotation = (float)Math.Atan2(finalVec.Y, finalVec.X) + (float)Math.PI / 2;

            animation.rotation = cachedHeadRotation;

            this.facingDirection = finalVec;
            facingDirection.Normalize();
        }

        void UpdatePrepareAttack()
        {
            VerifyClapSound();

            // During the first 45 ticks the head backs away from the hero at 0.8 px per tick while
            // aiming.
            if (counterPrepareAttack++ < 45)
            {
                Vector2 direcao = Sandbox.Self.hero.Position - Position;
                direcao.Normalize();
                Position += -direcao * 0.8f;
                rotateHead();
                this.attackVelocity = 0;
            }
            else
            {
                // The counter keeps rising in this branch, so the head holds still for 31 ticks
                // and the charge starts when the pre-increment value reaches 75.
                if (counterPrepareAttack > 75)
                {
                    //vai avançar no heróis
                    this.ChangeState("attack", true);
                }
            }
        }

        void UpdateAttack()
        {
            // facingDirection isn't updated during the charge, so the worm charges straight along
            // its last aim.
            Velocity = facingDirection * this.attackVelocity;

            if ((Position - initialPosition).Length() > 170)
            {
                this.attackVelocity = MathHelper.Lerp(attackVelocity, 0, .2f);
                // Past 170 px the head brakes by 20% per tick. It returns to idle on the 72nd such
                // tick, and the clamp in Update stops it at 180 px.
                if (this.counterBackIdle++ > 70)
                {
                    this.ChangeState("idle", true);
                    this.counterIdle = 0;
                    this.idleVariation = 2.5f;
                }
            }
            else
            {
                this.attackVelocity = MathHelper.Lerp(attackVelocity, 12, 0.13f);
            }
        }

        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < wurmParts.Count; i++)
            {
                if (this.HP > 0)
                {
                    // Curve amounts run i/12 from 0 to 11/12, between the anchor and a point just
                    // past the head. The outer control points bend the body upward at the anchor
                    // and along facingDirection near the head. Segment 0 sits on the anchor.
                    wurmParts[i].Position = Vector2.CatmullRom(initialPosition - new Vector2(0, 20), initialPosition, this.Position + facingDirection, this.Position + facingDirection * 400, 1.0f / wurmParts.Count * i);
                    wurmParts[i].collisionBounds = new Rectangle(wurmParts[i].Position.intX() - 5, wurmParts[i].Position.intY() - 5, 10, 10);
                    // Each segment has a 10x10 hitbox and deals 2 damage to the hero on overlap;
                    // once HP is gone, segments stop moving and stop hurting.
                    if (wurmParts[i].collisionBounds.Intersects(Sandbox.Self.hero.collisionBounds))
                        Sandbox.Self.hero.Hurt(2, collisionBounds, true);
                }

                wurmParts[i].Update(gameTime);
            }

            base.Update(gameTime);

            Vector2 direcao = Position - initialPosition;

            // Example: a head 200 px right of the anchor is pulled back to 180 px right, keeping
            // it on a 180 px leash each tick.
            if (direcao.Length() > 180)
            {
                direcao.Normalize();
                Position = initialPosition + direcao * 180;
            }

            if (attackChannel.hasHandle())
            {
                bool playingSound = false;
                attackChannel.isPlaying(out playingSound);
                if (playingSound)
                {
                    float volume = 0;
                    attackChannel.getVolume(out volume);
                    // The volume targets lie just past 1 and 0, so the 5% lerp reaches full volume
                    // and silence in finitely many ticks instead of only approaching them.
                    if (onScreen)
                    {
                        attackChannel.setVolume(MathHelper.Lerp(volume, 1.1f, 0.05f));
                    }
                    else
                    {
                        attackChannel.setVolume(MathHelper.Lerp(volume, -0.1f, 0.05f));
                    }
                }
            }
        }

        public override bool Hurt(int damage, int invulTime = 0)
        {
            // The invulnerability argument is used as given, so the default 0 leaves the worm open
            // to the next hit. Hits are ignored once it is dead.
            if (this.invulTime == 0 && this.HP > 0)
            {
                this.invulTime = invulTime;
                HP -= damage;
                tintTimer = 10;
                // The hit tint is shared with every segment so the whole body flashes.
                foreach (var wp in wurmParts)
                {
                    wp.tintTimer = 10;
                }
                if (HP <= 0)
                {
                    if (!SoundManager.ChannellStopped(attackChannel))
                        attackChannel.stop();
                    ChangeState("dead", true);
                    counterBeginDead = 0;
                }

                return true;
            }
            return false;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Segments are drawn before the head so the head appears on top.
            foreach (WurmPart wp in wurmParts)
            {
                wp.Draw(spriteBatch);
            }
            if (animation.visible)
            {
                if (tintTimer > 0)
                {
                    // Tint strength fades with tintTimer: 10 gives the full damage tint, 5 gives
                    // half.
                    Engine.Core.ShaderManager.tintEffect.Parameters["tintColor"].SetValue((damageTint * (tintTimer / 10.0f)).ToVector4());

                    Texture2D tintedTexture = HeroGame.Self.ExtraBatch.ApplyShader(animation.spriteSheet, animation.source, new Rectangle(0, 0, this.animation.currentAnimation.frameSize.intX(), this.animation.currentAnimation.frameSize.intY()), animation.drawColor, Engine.Core.ShaderManager.tintEffect);
                    // The shader output is already the single current frame, so no source
                    // rectangle is passed here.
                    spriteBatch.Draw(tintedTexture, Position, null, Color.White, animation.rotation, animation.origin, Vector2.One, SpriteEffects.None, 0.5f);
                }
                else
                    spriteBatch.Draw(animation.spriteSheet, Position, animation.source, Color.White, animation.rotation, animation.origin, Vector2.One, SpriteEffects.None, 0.5f);
            }
            if (HeroGame.DrawDebug)
            {

                spriteBatch.DrawRectangle(collisionBounds, Color.OrangeRed);
                foreach (WurmPart wp in wurmParts)
                {
                    spriteBatch.DrawRectangle(wp.collisionBounds, Color.Red);
                }
            }
        }

        public override void CalculateCollisionBounds()
        {
            // A 40x40 box centred on the head's position.
            collisionBounds = new Rectangle(this.Position.intX() - 20, this.Position.intY() - 20, 40, 40);
        }
    }
}
