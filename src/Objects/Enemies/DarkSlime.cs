/*
 * Runs a slime enemy that creeps along the ground shedding glob particles and lunges when the hero
 * is in front of it. In idle it walks at .75, spawns particles, watches a box ahead and turns at
 * ledges and walls through CheckDirection. In attack it moves at 1.5, switches to taller collision
 * bounds on middle frames and damages the hero through hurtBox until the one-shot clip ends. A
 * looping Dark Slime Andando channel starts in the constructor, fades with onScreen in Update and
 * is paused for each attack.
 */
using System.Collections.Generic;
using MelneTia.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Enemies {
    class DarkSlime : Enemy {
        /// <summary>
        /// Updates before another attack may start. It counts down only in idle, so the 180 set on
        /// attack starts running after the lunge.
        /// </summary>
        int cooldown;
        /// <summary>
        /// Area that damages the hero during attack frames; at other times it is Rectangle.Empty,
        /// which intersects nothing.
        /// </summary>
        Rectangle hurtBox;
        /// <summary>
        /// Shared wait, in updates, before the next particle; both spawners read and reset it.
        /// </summary>
        int particleCounter;
        /// <summary>
        /// Glob textures keyed 2 to 5 by size index; idle particles use 2 to 4 and attack particles
        /// use 3 to 5.
        /// </summary>
        Dictionary<int, Texture2D> _globTextures = new Dictionary<int, Texture2D>();

        /// <summary>
        /// Current volume of the walking loop; it starts at 0, so the loop fades in.
        /// </summary>
        float andandoChannelVolume;

        FMOD.Channel andandoChannel;

        public DarkSlime(bool darkGreen) : base(null, new Animation(Loader.LoadTexture(darkGreen ? $"Enemies/darkgreen_slime" : $"Enemies/DLC_MORTOS/dark_slime", Loader.ContentGroup.LEVEL))) {
            animation.AddAnimationC("idle", 39, 4, 3, 6);
            animation.AddAnimationC("attack", 148, 64, 15, 4, Animation.LoopType.LoopOnce, 0, 3, 0, -32);

            AddState("idle", UpdateIdle);
            AddState("attack", UpdateAttack);
            
        
            ChangeState("idle");
            ApplyGravity = true;
            collidesWithSolid = true;

            SoundManager.CreateSound("Dark Slime Andando", @"Content/Sound/All/Dark Slime Andando.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            SoundManager.CreateSound("Dark Slime Ataque 1", @"Content/Sound/All/Dark Slime Ataque 1.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Dark Slime Ataque 2", @"Content/Sound/All/Dark Slime Ataque 2.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Dark Slime Ataque 3", @"Content/Sound/All/Dark Slime Ataque 3.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            andandoChannel = SoundManager.PlaySceneSoundFX("Dark Slime Andando");
            andandoChannel.setVolume(andandoChannelVolume);
            string path = darkGreen ? $"Enemies/darkGreen_glob_" : $"Enemies/DLC_MORTOS/dark_glob_";
            _globTextures.Add(2, Loader.LoadTexture(path + 2, Loader.ContentGroup.LEVEL));
            _globTextures.Add(3, Loader.LoadTexture(path + 3, Loader.ContentGroup.LEVEL));
            _globTextures.Add(4, Loader.LoadTexture(path + 4, Loader.ContentGroup.LEVEL));
            _globTextures.Add(5, Loader.LoadTexture(path + 5, Loader.ContentGroup.LEVEL));

        }

        void SpawnParticle() {
            // Because of the post-decrement, a counter of N skips N updates and spawns on the next
            // one; for example, index 2 sets 4 and gives one particle every 5 updates. The counter
            // runs down even off screen.
            if (particleCounter-- > 0) return;

            // Rolls under 70 give size 2, rolls from 70 to 89 give size 3, and the rest give size
            // 4.
            int index = RNG.NextInt(0, 100);
            if (index < 70) {
                index = 2;
            }
            else if (index < 90) {
                index = 3;
            }
            else {
                index = 4;
            }

            particleCounter = index * 2;

            if (onScreen) {
                Rectangle rect = collisionBounds;
                // The spawn area is the bounds narrowed by 15 on each side and pushed ahead by ten
                // times the speed; at .75 that shift is (int)7.5 = 7.
                rect.Inflate(-15, 0);
                rect.X += (int)(Velocity.X * 10);
                var p = new Particle(_globTextures[index], RNG.NextVector2(rect));
                // Larger globs get more negative Y bounds and stronger gravity: index 2 gives
                // -1.65 and -0.9 with acceleration .061, and index 4 gives -2.05 and -1.3 with
                // .087.
                p.velocity = RNG.NextVector2(Velocity.X * -1.2f / index, -Velocity.X * -1.8f / index, -1.25f - index * .2f, -.5f - index * .2f);
                p.alphaDecay = .02f;
                p.acceleration.Y = .035f + index * .013f;
                p.rotation = RNG.NextFloat(-.01f, .01f);
                Sandbox.Self.particleLayers[1].AddSimpleParticle(p);
            }
        }

        void SpawnParticleAttack() {
            if (particleCounter-- > 0) return;

            int index = RNG.NextInt(0, 100);
            if (index < 70) {
                index = 3;
            }
            else if (index < 90) {
                index = 4;
            }
            else {
                index = 5;
            }

            // Attack globs are larger and come more often because the wait equals the size; for
            // example, size 3 gives one glob every 4 updates. The area is also narrowed by 20
            // vertically and moved 20 down.
            particleCounter = index;

            if (onScreen) {
                Rectangle rect = collisionBounds;
                rect.Inflate(-15, -20);
                rect.Y += 20;
                rect.X += (int)(Velocity.X * 10);
                var p = new Particle(_globTextures[index], RNG.NextVector2(rect));
                p.velocity = RNG.NextVector2(Velocity.X * -1.2f / index, -Velocity.X * -1.8f / index, -1.25f - index * .2f, -.5f - index * .2f);
                p.alphaDecay = .02f;
                p.acceleration.Y = .035f + index * .013f;
                p.rotation = RNG.NextFloat(-.01f, .01f);
                Sandbox.Self.particleLayers[1].AddSimpleParticle(p);
            }
        }

        void UpdateIdle() {
            // A flipped sprite moves left.
            Velocity.X = animation.flippedHorizontally ? -.75f : .75f;
            SpawnParticle();

            if (cooldown <= 0) {
                // The attack box reaches from 24 to 88 ahead of the centre and 80 up from the
                // bottom. For a leftward slime GetSignal makes the width negative, which
                // NormalizeRectangle then handles; with GetSignal giving -1 and a centre at 100,
                // the box is built at X 76 with width -64.
                Rectangle hitBox = new Rectangle(collisionBounds.Center.X + (24 * Velocity.X.GetSignal()), collisionBounds.Bottom - 80, 64 * Velocity.X.GetSignal(), 80);
                hitBox = hitBox.NormalizeRectangle();
                if (hitBox.Intersects(Sandbox.Self.hero.collisionBounds)) {
                    ChangeState("attack", true);
                    // Picks Ataque 1, 2 or 3 by number and pauses the walking loop until
                    // UpdateAttack resumes it.
                    SoundManager.PlaySceneSoundFX("Dark Slime Ataque " + RNG.NextInt(1, 4));
                    andandoChannel.setPaused(true);
                    cooldown = 180;
                }
            }
            else
                cooldown--;

            CheckDirection();
        }

        void CheckDirection() {
            if (animation.flippedHorizontally) {
                // A downward cast from 2 above to 26 below the leading bottom corner that misses
                // means a ledge. A PointCast 2 px ahead and 4 up that returns true with its out
                // value false means a wall. Either case turns the slime while idle and stops it
                // while attacking.
                if (!Sandbox.Self.LineCast(
                    new Vector2(collisionBounds.Left, collisionBounds.Bottom - 2),
                    new Vector2(collisionBounds.Left, collisionBounds.Bottom + 26), 6)) {
                    FlipOrStop(false);
                }

                if (Sandbox.Self.PointCast(new Point(collisionBounds.Left - 2, collisionBounds.Bottom - 4), out bool left) && !left) {
                    FlipOrStop(false);
                }
            }
            else {
                if (!Sandbox.Self.LineCast(
                    new Vector2(collisionBounds.Right, collisionBounds.Bottom - 2),
                    new Vector2(collisionBounds.Right, collisionBounds.Bottom + 26), 6)) {
                    FlipOrStop(true);
                }

                if (Sandbox.Self.PointCast(new Point(collisionBounds.Right + 2, collisionBounds.Bottom - 4), out bool right) && !right) {
                    FlipOrStop(true);
                }
            }
        }
        

        public override void Update(GameTime gameTime) {
            // The volume closes 4 percent of the gap per update, toward .38 on screen or 0 off
            // screen; starting from 0, it reaches about .015 after one update.
            if (!andandoChannel.ChannellStopped()) {
                if (onScreen) {
                    andandoChannelVolume = MathHelper.Lerp(andandoChannelVolume, .38f, .04f);
                } else {
                    andandoChannelVolume = MathHelper.Lerp(andandoChannelVolume, 0f, .04f);
                }
                andandoChannel.setVolume(andandoChannelVolume);
            }


            base.Update(gameTime);
        }

        void FlipOrStop(bool flippedHorizontally) {
            // During attack, UpdateAttack has already set Velocity.X this update, so zeroing it
            // here stops the lunge at a ledge or wall without turning the slime.
            if (currentState.name == "attack") {
                Velocity.X = 0;
            }
            else {
                animation.flippedHorizontally = flippedHorizontally;
            }
        }

        public override void Draw(SpriteBatch spriteBatch) {
            base.Draw(spriteBatch);
            if (HeroGame.DrawDebug)
                spriteBatch.DrawRectangle(hurtBox, Color.Red);
        }

        public override void OnCollide(Object2D otherObject) {
            base.OnCollide(otherObject);
        }

        public override void CalculateCollisionBounds() {
            // Attack frames from about 3 to 11 use a 60 by 64 box rising from Position, starting
            // 40 left of it when flipped and 20 left otherwise. At all other times a 60 by 2 strip
            // is placed through CenterOnTopLeft.
            if (currentState.name == "attack" && animation.currentFrame.Between(2.9f, 11.1f)) {
                collisionBounds = new Rectangle(Position.intX() - (animation.flippedHorizontally ? 40 : 20),
                    Position.intY() - 64, 60, 64);
            }
            else {
                collisionBounds = new Rectangle(Position.intX(), Position.intY(), 60, 2).CenterOnTopLeft();
            }
        }

        public void UpdateHurtBox() {
            // Attack frames from about 4 to 10 give a 50 by 30 box from 30 above Position down to
            // Position, on the side the slime faces; the same rectangle is also written to
            // collisionBounds.
            if (currentState.name == "attack" && animation.currentFrame.Between(3.9f, 10.1f)) {
                hurtBox = collisionBounds = new Rectangle(Position.intX() - (animation.flippedHorizontally ? 50 : 0),
                    Position.intY() - 64 + 34, 50, 30);
            }
            else {
                hurtBox = Rectangle.Empty;
            }
        }

        void UpdateAttack() {
            Velocity.X = animation.flippedHorizontally ? -1.5f : 1.5f;
            CheckDirection();
            SpawnParticleAttack();
            UpdateHurtBox();

            // The hero takes 3 damage on every update its bounds overlap hurtBox.
            if (hurtBox.Intersects(Sandbox.Self.hero.collisionBounds)) {
                Sandbox.Self.hero.Hurt(3, collisionBounds, true);
            }

            // When the one-shot clip ends, the walking loop resumes and the slime returns to idle
            // with its cooldown already set.
            if (animation.currentAnimation.isFinished) {
                andandoChannel.setPaused(false);
                ChangeState("idle", true);
            }
        }
    }
}
