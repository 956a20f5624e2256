/*
 * A ghost knight enemy that stays frozen until the hero enters its sight box, then cycles through
 * standing, walking, attacking and recovering, chosen by its horizontal distance to the hero and a
 * countdown. It owns a separate solid shield object, which it adds to the scene and whose bounds
 * it moves every collision pass; any hit whose source rectangle overlaps the shield is ignored.
 * Once HP drops below zero it plays a hurt animation, then marks itself and the shield for removal
 * and spawns a death animation, debris particles and a sound; OnDestroy sets the named switch. A
 * looping footstep sound is started while standing or walking, and Update fades its volume in or
 * out depending on whether the knight is on screen.
 */
using MelneTia.Engine.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MelneTia.Objects.Enemies {
    class GhostKnight : Enemy {
        private Object2D shield;
        /// <summary>
        /// Frames the knight must spend in idle2 before it attacks. It counts down only in
        /// UpdateIdle2, including frames that switch to walk, and goes back to 60 each time an
        /// attack starts.
        /// </summary>
        private int attackCounter = 60;
        /// <summary>
        /// The area that hurts the hero during an attack. UpdateAttack empties it at the start of
        /// every update, so it only exists on attack frames 9 to 12.
        /// </summary>
        private Rectangle attackBounds;
        /// <summary>
        /// Frames left in a retreat. UpdateWalk sets it to a random value between 80 and 140 when
        /// there is no ground ahead, then counts it down.
        /// </summary>
        private int retreatCounter;
        /// <summary>
        /// Becomes true the first time the hero is seen. Until then UpdateIdle keeps the idle
        /// animation held at its start.
        /// </summary>
        private bool awakened;
        private Switch onKillSwitch;
        private FMOD.Channel andandoChannel;
        /// <summary>
        /// The footstep volume, kept here so Update can ease it a little each frame instead of
        /// jumping.
        /// </summary>
        private float andandoChannelVolume;
        /// <summary>
        /// The kill switch is looked up by name once, and the shield is added to the scene here.
        /// Both must exist before OnDestroy or CalculateCollisionBounds run.
        /// </summary>
        public GhostKnight(bool facingLeft, string onKillSwitch): base(null, new Core.Animation(Loader.LoadTexture("Enemies/DLC_MORTOS/ghost_knight", Loader.ContentGroup.LEVEL))) {
            // The idle animation is the rising-up sequence. When it ends, this callback moves the
            // knight to idle2, just as UpdateIdle does.
            animation.AddAnimationC("idle", 102, 90, 17, 7, Core.Animation.LoopType.LoopOnce, 0, 0, 0, 0, () => {
                ChangeState("idle2", true);
            });
            animation.AddAnimationC("idle2", 92, 90, 8, 7, Core.Animation.LoopType.InfiniteLoop, 0, 180);
            animation.AddAnimationC("walk", 92, 90, 8, 7, Core.Animation.LoopType.InfiniteLoop, 0, 270);
            animation.AddAnimationC("attack", 286, 132, 14, 7, Core.Animation.LoopType.FixedLastFrame, 0, 360, 0, -19);
            animation.AddAnimationC("recover", 286, 132, 12, 7, Core.Animation.LoopType.FixedLastFrame, 0, 624, 0, -19);
            animation.AddAnimationC("hurt", 98, 90, 1, 36, Core.Animation.LoopType.FixedLastFrame, 0, 888);
            this.onKillSwitch = SwitchManager.stage.GetSwitch(onKillSwitch);
            if (facingLeft)
                animation.flippedHorizontally = true;

            AddState("idle", UpdateIdle);
            AddState("idle2", UpdateIdle2);
            AddState("walk", UpdateWalk);
            AddState("attack", UpdateAttack);
            AddState("recover", UpdateRecover);
            AddState("hurt", UpdateHurt);

            // HP starts at 8, but Hurt only enters the hurt state when HP goes below zero. With
            // 1-damage hits, the ninth hit kills the knight.
            ChangeState("idle", true);
            HP = 8;

            // The shield blocks as a solid object but does not collide with level solids. Its
            // position comes only from CalculateCollisionBounds.
            shield = new KnightShield() { isSolid = true, collidesWithSolid = false };
            Scenes.Sandbox.Self.AddObject(shield);

            SoundManager.CreateSound("Cavaleiro ataque", "Content/Sound/DLC_MORTOS/Dark Knight Ataque.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Dark Knight Surgindo", "Content/Sound/DLC_MORTOS/Dark Knight Surgindo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Dark Knight Morte", "Content/Sound/DLC_MORTOS/Dark Knight Morte.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Dark Knight Andando", "Content/Sound/DLC_MORTOS/Dark Knight Andando.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
        }

        /// <summary>
        /// The switch is set however the object is destroyed, not only after the hurt sequence.
        /// </summary>
        public override void OnDestroy() {
            onKillSwitch.value = true;
            base.OnDestroy();
        }

        /// <summary>
        /// Spawns six fading body-part particles at the shoulders, arms and legs, placed relative
        /// to the current collision bounds. Each gets a random velocity with Y between -1.75 and
        /// -0.75, so it flies upward, then falls with 0.07 gravity and loses 0.02 alpha per update.
        /// </summary>
        private void AddParticles() {
            var particles = new List<Engine.Core.Particles.Particle>();
            particles.Add(new Engine.Core.Particles.Particle(Loader.LoadTexture("Particles/knight_shoulder", Loader.ContentGroup.LEVEL), new Vector2(collisionBounds.Center.X - 20, collisionBounds.Top + 24)));
            particles.Add(new Engine.Core.Particles.Particle(Loader.LoadTexture("Particles/knight_shoulder", Loader.ContentGroup.LEVEL), new Vector2(collisionBounds.Center.X + 20, collisionBounds.Top + 24)));
            particles.Add(new Engine.Core.Particles.Particle(Loader.LoadTexture("Particles/knight_arm", Loader.ContentGroup.LEVEL), new Vector2(collisionBounds.Left, collisionBounds.Center.Y)));
            particles.Add(new Engine.Core.Particles.Particle(Loader.LoadTexture("Particles/knight_arm", Loader.ContentGroup.LEVEL), new Vector2(collisionBounds.Right, collisionBounds.Center.Y)));
            particles.Add(new Engine.Core.Particles.Particle(Loader.LoadTexture("Particles/knight_leg", Loader.ContentGroup.LEVEL), new Vector2(collisionBounds.Center.X - 10, collisionBounds.Bottom - 8)));
            particles.Add(new Engine.Core.Particles.Particle(Loader.LoadTexture("Particles/knight_leg", Loader.ContentGroup.LEVEL), new Vector2(collisionBounds.Center.X + 10, collisionBounds.Bottom - 8)));
            foreach (var item in particles) {
                item.velocity = RNG.NextVector2(-1.5f, 1.5f, -1.75f, -0.75f);
                item.acceleration = new Vector2(0, 0.07f);
                item.alphaDecay = 0.02f;
                item.rotation = RNG.NextFloat(-0.2f, 0.2f);
                Scenes.Sandbox.Self.particleLayers[3].AddSimpleParticle(item);
            }
        }

        /// <summary>
        /// This state is only entered from Hurt once HP is below zero. The knight stands still
        /// until the hurt animation finishes, then removes itself and the shield and plays the
        /// death effects.
        /// </summary>
        private void UpdateHurt() {
            Velocity.X = 0;
            if (animation.currentAnimation.isFinished) {
                kill = true;
                shield.kill = true;
                Scenes.Sandbox.Self.AddObject(new DeathAnimation(collisionBounds.Center.ToVector2(), 1, false));
                AddParticles();
                SoundManager.PlaySceneSoundFX("Dark Knight Morte", false);
            }
        }

        /// <summary>
        /// The sight box is 420 by 90. When flipped it spans 300 px behind the position and 120
        /// ahead; otherwise it spans 60 px behind and 360 ahead. For example, at X = 1000 a flipped
        /// knight sees 700 to 1120. While the hero is unseen and the knight not yet awakened,
        /// timeCounter is pinned to 1, which freezes the rise. After awakening, the animation runs
        /// to the end even if the hero leaves.
        /// </summary>
        private void UpdateIdle() {
            Velocity.X = 0;
            Rectangle lineOfSight;
            if (animation.flip == SpriteEffects.FlipHorizontally)
                lineOfSight = new Rectangle(Position.intX() - 300, Position.intY(), 420, 90);
            else lineOfSight = new Rectangle(Position.intX() - 60, Position.intY(), 420, 90);
            if (lineOfSight.Intersects(Scenes.Sandbox.Self.hero.collisionBounds)) {
                if (!awakened) {
                    SoundManager.PlaySceneSoundFX("Dark Knight Surgindo", false);
                    awakened = true;
                }
                if (animation.currentAnimation.isFinished)
                    ChangeState("idle2", true);
            }
            else if (!awakened)
                animation.timeCounter = 1;
        }

        /// <summary>
        /// The knight turns only when the hero is fully clear of its bounds on one side, so
        /// overlapping keeps the current facing. If the two centers are more than 120 px apart, it
        /// starts walking; otherwise the attack countdown decides.
        /// </summary>
        private void UpdateIdle2() {
            if (andandoChannel.ChannellStopped()) {
                andandoChannel = SoundManager.PlaySceneSoundFX("Dark Knight Andando", false);
            }
            Velocity.X = 0;
            if (Scenes.Sandbox.Self.hero.collisionBounds.Right < collisionBounds.Left)
                animation.flip = SpriteEffects.FlipHorizontally;
            if (Scenes.Sandbox.Self.hero.collisionBounds.Left > collisionBounds.Right)
                animation.flip = SpriteEffects.None;
            attackCounter--;
            if (MathHelper.Distance(collisionBounds.Center.X, Scenes.Sandbox.Self.hero.collisionBounds.Center.X) > 120)
                ChangeState("walk", true);
            else if (attackCounter <= 0) {
                ChangeState("attack", true);
                attackCounter = 60;
            }
        }

        /// <summary>
        /// The knight moves 0.75 px per update in the direction it faces. The ground probe is 2 px
        /// past the front edge and 2 px below the feet. When no ground is found, the velocity is
        /// flipped for the retreat time and the animation plays backwards, so the knight backs off
        /// while still facing forward. It returns to idle2 when the center distance leaves the 90
        /// to 500 range, either too close to walk or too far to chase.
        /// </summary>
        private void UpdateWalk() {
            Velocity.X = animation.flippedHorizontally ? -0.75f : 0.75f;
            if (andandoChannel.ChannellStopped()) {
                andandoChannel = SoundManager.PlaySceneSoundFX("Dark Knight Andando", false);
            }
            if (Velocity.X < 0 && !Scenes.Sandbox.Self.PointCast(new Point(collisionBounds.Left - 2, collisionBounds.Bottom + 2)))
                retreatCounter = RNG.NextInt(80, 140);
            if (Velocity.X > 0 && !Scenes.Sandbox.Self.PointCast(new Point(collisionBounds.Right + 2, collisionBounds.Bottom + 2)))
                retreatCounter = RNG.NextInt(80, 140);
            if (retreatCounter > 0) {
                animation.invertAnimation = true;
                retreatCounter--;
                Velocity.X *= -1;
            }
            else
                animation.invertAnimation = false;
            if (!MathHelper.Distance(collisionBounds.Center.X, Scenes.Sandbox.Self.hero.collisionBounds.Center.X).Between(90, 500))
                ChangeState("idle2", true);
        }

        /// <summary>
        /// Frame 9 is the high strike: a 120-tall hitbox, a camera shake every update on that
        /// frame, and the sound once, at timeCounter 63. Frames 10 to 12 use a 24-tall low hitbox.
        /// Contact with either deals 4 damage.
        /// </summary>
        private void UpdateAttack() {
            attackBounds = Rectangle.Empty;
            if (animation.currentFrame == 9) {
                if (animation.timeCounter == 63) {
                    SoundManager.PlaySceneSoundFX("Cavaleiro ataque", false).setVolume(0.7f);
                }
                Scenes.Sandbox.Self.cameraManager.ShakeCamera(10, 2);
                CalculateAttackBounds(true);
            }
            if (animation.currentFrame >= 10 && animation.currentFrame <= 12)
                CalculateAttackBounds(false);
            if (attackBounds.Intersects(Scenes.Sandbox.Self.hero.collisionBounds))
                Scenes.Sandbox.Self.hero.Hurt(4, attackBounds, true);
            if (animation.currentAnimation.isFinished) {
                ChangeState("recover", true);
                attackBounds = Rectangle.Empty;
            }
        }

        private void UpdateRecover() {
            if (animation.currentAnimation.isFinished)
                ChangeState("idle2", true);
        }

        /// <summary>
        /// Touching the body hurts the hero for 2, with the knight's own bounds as the hit source.
        /// </summary>
        public override void OnCollide(Object2D otherObject) {
            if (otherObject is Hero)
                ((Hero)otherObject).Hurt(2, collisionBounds, true);
            base.OnCollide(otherObject);
        }

        /// <summary>
        /// Hits from the shield side are rejected before invulnerability is checked. The method
        /// always returns false, even when damage is applied. The footstep channel is stopped on
        /// death so the loop does not outlive the knight.
        /// </summary>
        public override bool Hurt(int damage, Rectangle source, int invulTime = 0) {
            if (shield.collisionBounds.Intersects(source))
                return false;
            if (this.invulTime > 0)
                return false;
            this.invulTime = invulTime;
            HP -= damage;
            tintTimer = 10;
            if (HP < 0) {
                ChangeState("hurt", true);
                if (andandoChannel.hasHandle()) {
                    andandoChannel.stop();
                }
            }
            return false;
        }

        public override void Draw(SpriteBatch spriteBatch) {
            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Volume only changes while the footstep channel is playing. Each update it moves 4% of
        /// the way toward the target, so from 0 the first step toward 0.7 is 0.028.
        /// </summary>
        public override void Update(GameTime gameTime) {
            
            if (!andandoChannel.ChannellStopped()) {
                if (onScreen) {
                    andandoChannelVolume = MathHelper.Lerp(andandoChannelVolume, 0.7f, 0.04f);
                }
                else {
                    andandoChannelVolume = MathHelper.Lerp(andandoChannelVolume, 0, 0.04f);
                }

                andandoChannel.setVolume(andandoChannelVolume);
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// From attack frame 9 onward, the body narrows to 16 px wide and the method returns early,
        /// so the shield keeps its last bounds. In the recover state the shield bounds are emptied,
        /// which lets hits reach the knight.
        /// </summary>
        public override void CalculateCollisionBounds() {
            if (animation.Is("attack") && animation.currentFrame >= 9) {
                collisionBounds = new Rectangle(Position.intX(), Position.intY() + 12, 16, 65).CenterOnTopLeft();
                return;
            }
            collisionBounds = new Rectangle(Position.intX(), Position.intY() + 12, 50, 65).CenterOnTopLeft();
            if (currentState.name != "recover")
                shield.collisionBounds = new Rectangle(Position.intX() + (animation.flippedHorizontally ? -38 : 30), Position.intY() - 20, 8, 60);
            else shield.collisionBounds = Rectangle.Empty;
        }

        /// <summary>
        /// The attack hitbox is 84 px wide in front of the body and aligned to its bottom edge. For
        /// example, facing right with Right = 500 and Bottom = 300, a high strike gives (500, 180,
        /// 84, 120).
        /// </summary>
        private void CalculateAttackBounds(bool high) {
            int height = high ? 120 : 24;
            if (animation.flippedHorizontally)
                attackBounds = new Rectangle(collisionBounds.Left - 84, collisionBounds.Bottom - height, 84, height);
            else
                attackBounds = new Rectangle(collisionBounds.Right, collisionBounds.Bottom - height, 84, height);
        }
    }
}
