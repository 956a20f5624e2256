/*
 * A yeti enemy plus the shockwave and ice spikes its attack creates. The yeti idles until the hero
 * has been within 500 px for over 150 frames and then attacks once the hero is within 240 px. On
 * its 18th hit-state frame it spawns a Shockwave at the front bottom corner of its bounds. The
 * Shockwave drops an IceSpike every 5 frames, each 34 px further out. Each spike rises and fades,
 * and it hurts the hero only early in its rise. A boss spike that lands a hit clears
 * YetiBoss.willEarnAchievement.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;

namespace MelneTia.Objects.Enemies {
    class Yeti : Enemy {

        /// <summary>
        /// idleCounter counts frames with the hero nearby and is set to -150 after an attack.
        /// attackCounter counts frames inside the hit state.
        /// </summary>
        int idleCounter, attackCounter;
        private Engine.TextureReader txReader;
        private bool _eventEnemy;

        /// <summary>
        /// The texture prefix comes from a static method because it is needed inside the base
        /// constructor call, before the instance exists.
        /// </summary>
        public Yeti(bool eventEnemy = false) : base(null, new Animation(Loader.LoadTexture(GetPrefix()+"yeti", Loader.ContentGroup.LEVEL))) {

            Point[] minimumFrames1 = new Point[] {
                new Point(0, 60),
                new Point(1, 3),
                new Point(2, 3),
                new Point(3, 3),
                new Point(4, 3),
                new Point(5, 3),
                new Point(6, 3),
                new Point(7, 3),
                new Point(0, 120),
                new Point(8, 3),
                new Point(9, 60),
                new Point(10, 6),
                new Point(11, 120),
                new Point(12, 3),
                new Point(13, 120),
                new Point(14, 6)
            };
            
            txReader = new Engine.TextureReader("./Content/Enemies/yeti.txt", true);
            var textCoords1 = txReader.GetTxCoords("yeti_ataque");
            // The attack region from the atlas file is overridden: its width is fixed at 1204 px
            // and only the top half of its height is used.
            textCoords1.Width = 1204;
            textCoords1.Height /= 2;
            animation.AddAnimationC("idle", txReader.GetTxCoords("yeti_idle"), 15, 6, Animation.LoopType.InfiniteLoop, 0, 2, null);
            // The 16-entry frame order shows frames 0 to 2 twice each, so the wind-up lasts
            // longer. FixedLastFrame lets isFinished end the hit state.
            animation.AddAnimationC("hit", textCoords1, 7, new int[] { 0, 0, 1, 1, 2, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12}, 4, Animation.LoopType.FixedLastFrame, 0, 2, null);
            animation.AddAnimationC("hurt", txReader.GetTxCoords("yeti_morte"), 1, 36, Animation.LoopType.FixedLastFrame, 0, 0, null);
            AddState("idle", UpdateIdle);
            AddState("hit", UpdateHit);
            AddState("hurt", UpdateHurt);

            ChangeState("idle", true);
            _eventEnemy = eventEnemy;

            SoundManager.CreateSound("Yetipequeno ataque", "Content/Sound/Level 6/Yetipequeno ataque.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Yetipequeno dano", "Content/Sound/Level 6/Yetipequeno dano.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Yetipequeno impacto", "Content/Sound/Level 6/Yetipequeno impacto.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            HP = 6;
        }   
        static string GetPrefix()
        {
            // World 11 uses the beach texture set; IceSpike repeats this rule for its own
            // textures.
            if (Sandbox.Self.nextWorld == 11) return "Enemies/beach_";
            else return "Enemies/";
        }

        void UpdateIdle() {
            if (Vector2.Distance(Sandbox.Self.hero.Position, this.Position) < 500) {
                idleCounter++;
                // idleCounter is not reset when the hero is within 500 px but farther than 240.
                // Once it passes 150, the attack starts as soon as the hero comes within 240 px.
                if (idleCounter > 150) {
                    

                    if (Vector2.Distance(Sandbox.Self.hero.Position, this.Position) < 240) {
                        ChangeState("hit", true);
                        // The impact sound plays only when the yeti is on screen and the
                        // animation's timeCounter reads 2 right after the state change.
                        if (onScreen && animation.timeCounter == 2) {
                            SoundManager.PlaySceneSoundFX("Yetipequeno impacto", false).setVolume(0.66f);
                        }
                    }
                    // Zeroing attackCounter makes the shockwave frame count from the start of
                    // every attack.
                    attackCounter = 0;
                }
            }
        }
        void UpdateHit() {
            // Because the counter is compared with 18 exactly, only one shockwave is made per
            // attack. A horizontally flipped yeti sends it rightward from its right edge;
            // otherwise it goes leftward from its left edge.
            if (attackCounter == 18) {

                //Generate shockwave obj
                if (animation.flip == SpriteEffects.FlipHorizontally) Sandbox.Self.AddObject(new Shockwave(false) { Position = new Vector2(this.collisionBounds.Right, this.collisionBounds.Bottom) } );
                else                                                Sandbox.Self.AddObject(new Shockwave(true) { Position = new Vector2(this.collisionBounds.Left, this.collisionBounds.Bottom) } );

            }
                attackCounter++;

            if (animation.currentAnimation.isFinished) {
                ChangeState("idle", true);
                // Restarting at -150 means the hero must stay within 500 px for more than 300
                // frames before the next attack.
                idleCounter = -(150);
            }
        }
        void UpdateHurt() {
            idleCounter++;
            // Death waits for the hurt animation to finish; the kill flag, achievement hook and
            // DeathAnimation all happen at that point.
            if (HP <= 0 && animation.currentAnimation.isFinished) {
                kill = true;
                if (_eventEnemy) MassacreEventAchievement.KilledEventEnemy();
                Sandbox.Self.AddObject(new DeathAnimation(this.Position, 1f, false));
            }
            // A surviving yeti goes back to idle only after the hurt animation finishes.
            if (HP > 0 && animation.currentAnimation.isFinished) {
                ChangeState("idle", true);
            }
        }

        /// <summary>
        /// Damage is ignored while invulTime is still running. A hit during an attack lowers HP and
        /// tints the yeti but does not interrupt the hit state; only a lethal hit or a hit while
        /// idle switches to hurt.
        /// </summary>
        public override bool Hurt(int damage, int invulTime = 0) {
            if (this.invulTime > 0)
                return false;
            this.invulTime = invulTime;
            tintTimer = 10;
            HP -= damage;
            if (HP <= 0 || currentState.name == "idle") {
                ChangeState("hurt", true);
                SoundManager.PlaySceneSoundFX("Yetipequeno dano", false).setVolume(0.65f);
            }

            return base.Hurt(damage, invulTime);
        }

        public override void CalculateCollisionBounds() {
            // A 48 x 64 box, placed 24 px left of and 18 px above Position.
            collisionBounds = new Rectangle(Position.intX() - 24, Position.intY() - 18, 48, 64);
        }
        public override void OnCollide(Object2D otherObject) {
            // Touching the hero costs the hero 2 HP in every state except hurt.
            if (otherObject is Hero && currentState.name != "hurt") {
                (otherObject as Hero).Hurt(2, collisionBounds);
            }
            base.OnCollide(otherObject);
        }
    }

    /// <summary>
    /// Spawning shakes the camera. Update adds a spike on frames 5, 10 … 35 at offsets 34, 68 … 238
    /// px and plays the attack sound on frames 5, 15, 25 and 35. The object removes itself on frame
    /// 35, after the seventh spike.
    /// </summary>
    class Shockwave : Object2D {

        int counter;
        /// <summary>
        /// Copied into each spike at creation, so changing it later does not affect spikes already
        /// spawned.
        /// </summary>
        public int damage = 4;
        bool facingLeft;
        bool isBossShockwave;

        public Shockwave(bool facingLeft, bool isBossShockwave = false) : base(null) {
            this.facingLeft = facingLeft;
            Sandbox.Self.cameraManager.ShakeCamera(35, 2f);
            this.isBossShockwave = isBossShockwave;

        }
        public override void Update(GameTime gameTime) {
            counter++;

            if (counter % 5 == 0) {
                if (counter % 10 == 5) SoundManager.PlaySceneSoundFX("Yetipequeno ataque", false).setVolume(0.5f);

                Vector2 spikePos = this.Position + new Vector2(facingLeft ? -34 : 34, 0) * (counter / 5);
                Object2D spike = new IceSpike(spikePos, isBossShockwave) { damage = this.damage };
                spike.effect = facingLeft ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
                Sandbox.Self.AddObject(spike);
            }

            if (counter >= 35)
                kill = true;
            base.Update(gameTime);
        }
    }

    class IceSpike : Object2D {

        Vector2 targetPos, initialPos;
        int counter;
        public int damage = 4;
        bool isBossShockwave;

        /// <summary>
        /// Origin sits at the top centre, so Position marks the spike's top edge. The target is
        /// raised by the texture height minus 2 px, so the spike rises nearly its full height above
        /// the spawn point.
        /// </summary>
        public IceSpike(Vector2 pos, bool isBossShockwave) : base(Loader.LoadTexture(GetPrefix()+"icespike"+RNG.NextInt(1, 3), Loader.ContentGroup.LEVEL)) {
            this.setOrigin(0.5f, 0.0f);
            this.spriteLayer = 1;
            this.initialPos = this.Position = pos;
            this.targetPos = pos;
                this.targetPos.Y -= this.texture.Height - 2;
            this.collidesWithSolid = false;
            this.isSolid = false;
            this.isBossShockwave = isBossShockwave;

            //Generate smoke particles.
            for (int i = 0; i < 10; i++) {
                Particle particle;
                if(Sandbox.Self.nextWorld == 11) particle = new Particle(Loader.LoadTexture("Particles/iceshard_beach" + RNG.NextInt(1, 3), Loader.ContentGroup.LEVEL), initialPos);
                else particle = new Particle(Loader.LoadTexture("Particles/iceshard" + RNG.NextInt(1, 3), Loader.ContentGroup.LEVEL), initialPos);
                   particle.velocity = new Vector2(RNG.NextFloat(-3.5f, 3.5f), RNG.NextFloat(-5.5f, -2.0f));
                   particle.alphaDecay = 0.04f;
                   particle.acceleration = new Vector2(0, 0.25f);
                    particle.rotation = RNG.NextFloat(-1, 1);
                    Sandbox.Self.particleLayers[3].AddSimpleParticle(particle);
            }
        }
        static string GetPrefix()
        {
            if (Sandbox.Self.nextWorld == 11) return "Enemies/beach_";
            else return "Enemies/";
        }
        public override void Draw(SpriteBatch spriteBatch) {
            base.Draw(spriteBatch);
        }

        public override void Update(GameTime gameTime) {
            if (counter < 30) counter++;
            // counter stops at 30, and QuartEaseOut maps 0..30 to 0..1 fast at first and slow at
            // the end. Y is therefore eased from initialPos to targetPos and then held there.
            this.Position.Y = MathHelper.Lerp(initialPos.Y, targetPos.Y, (float)Tween.QuartEaseOut(counter, 0, 1, 30));

            // Y is reset to the target every frame, so the +2 holds the spike 2 px lower while
            // alpha drops 0.05 per frame; starting from 1, it is removed after about 20 frames.
            if (counter >= 30) {
                alpha -= 0.05f;
                Position.Y += 2;
                if (alpha <= 0) {
                    kill = true;
                }
            }

            base.Update(gameTime);
        }

        public override void OnCollide(Object2D otherObject) {
            // The spike only hurts during its rise, while counter is 28 or less and alpha is still
            // at least 0.8.
            if (alpha < 0.8f) return;
            if (counter > 28) return;
            if (otherObject is Hero) {
                

                var res = ((otherObject as Hero).Hurt(damage, this.collisionBounds));
                // Only a boss spike whose Hurt call reports success clears the achievement flag.
                if(isBossShockwave && res){
                    YetiBoss.willEarnAchievement = false;
                    Trace.WriteLine("Yeti shockwave hited hero");
                }
            }
            base.OnCollide(otherObject);
        }
    }
}
