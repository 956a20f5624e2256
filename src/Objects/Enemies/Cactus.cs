/*
 * Runs a cactus enemy that shuffles back and forth until it is hit. If it survives, it plays a
 * hurt clip during which it fires a ring of 18 SpikeProjectile objects once, then returns to flop.
 * A fatal hit switches to ded instead, which spawns a DeathAnimation and removes the cactus when
 * its clip ends. Hurt refuses hits during the hurt state, and the shoot flag limits each hurt to
 * one ring.
 */
using System;
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Enemies
{
    class Cactus : Enemy
    {
        /// <summary>
        /// The texture name is built inside the base-constructor argument, where instance members
        /// cannot be used, which is why GetPrefix is static.
        /// </summary>
        public Cactus() : base(null, new Animation(Loader.LoadTexture($"{GetPrefix()}cactus", Loader.ContentGroup.LEVEL))) {
            animation.AddAnimationC("flop", 54, 54, new int[] { 0, 1, 2, 1, 0, 3, 4, 3 }, 6, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("hurt", 54, 54, new Microsoft.Xna.Framework.Point[] {
                new Point(0, 6), new Point(1, 6), new Point(2, 6),new Point(3, 6),
                new Point(4, 18), new Point(5, 2), new Point(6, 6), new Point(7, 3),
                new Point(8, 18), new Point(9, 6),
            }, Animation.LoopType.FixedLastFrame, 0, 54, onFinishAnimation: OnFinishHurt);
            animation.AddAnimationC("ded", 54, 54, 4, 6, Animation.LoopType.FixedLastFrame, 0, 108);

            AddState("flop", UpdateFlop);
            AddState("hurt", UpdateHurt);
            AddState("ded", UpdateDed);
            ChangeState("flop");

            SoundManager.CreateSound("Cacto atacando", @"Content/Sound/Level 4/Cacto atacando.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Cacto carregando", @"Content/Sound/Level 4/Cacto carregando.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Cacto dano", @"Content/Sound/Level 4/Cacto dano.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            HP = 3;
            spriteLayer = 2;
        }

        static string GetPrefix() {
            // A nextWorld of 11 selects the beach_ sheet, and any other value uses the plain one.
            if (Sandbox.Self.nextWorld != 11)
                return "Enemies/";
            else
                return "Enemies/beach_";
        }

        /// <summary>
        /// Direction of the flop walk; its default of false starts the cactus moving right.
        /// </summary>
        bool left;

        void UpdateFlop() {
            if (left) {
                Velocity.X = -.5f;
                animation.flip = SpriteEffects.None;
            }
            else {
                Velocity.X = .5f;
                animation.flip = SpriteEffects.FlipHorizontally;
            }

            // Three tests turn it at the leading edge: a slope just below and ahead, no ground
            // under the leading bottom corner, or something 2 px ahead at mid-height.
            if (left) {
                if (Sandbox.Self.PointCastSlope(new Point(collisionBounds.Left - 1, collisionBounds.Bottom + 2))) {
                    left = false;
                }

                if (!Sandbox.Self.PointCast(new Point(collisionBounds.Left, collisionBounds.Bottom + 2)))
                    left = false;

                if (Sandbox.Self.PointCast(new Point(collisionBounds.Left - 2, collisionBounds.Center.Y))) {
                    left = false;
                }
            }
            else {
                if (Sandbox.Self.PointCastSlope(new Point(collisionBounds.Right + 1, collisionBounds.Bottom + 2))) {
                    left = true;
                }

                if (!Sandbox.Self.PointCast(new Point(collisionBounds.Right, collisionBounds.Bottom + 2)))
                    left = true;

                if (Sandbox.Self.PointCast(new Point(collisionBounds.Right + 2, collisionBounds.Center.Y))) {
                    left = true;
                }
            }

        }

        void UpdateHurt() {
            // The damage and charging sounds fire at timeCounter 1 and 40 of the hurt clip.
            if (animation.timeCounter == 1) {
                SoundManager.PlaySound("Cacto dano", false, ChannelGroupManager.SceneFX);
            }
            if (animation.timeCounter == 40) {
                SoundManager.PlaySound("Cacto carregando", false, ChannelGroupManager.SceneFX);
            }
            // Frame 8 of the hurt clip fires the spikes. shoot stays true while that frame lasts,
            // so only one ring spawns, and Hurt resets it on the next non-fatal hit.
            if (animation.currentFrame == 8 && !shoot) {
                SoundManager.PlaySound("Cacto dano", false, ChannelGroupManager.SceneFX).setVolume(.6f);
                shoot = true;
                CreateProjectiles();
            }

            // The cactus stays in place for the whole hurt clip.
            Velocity = Vector2.Zero;
        }

        bool shoot;

        void CreateProjectiles() {

            // Each spike starts with a leftward speed between 3.5 and 5 and is rotated by 20
            // degrees per index, so 18 spikes cover 360 degrees; for example, i = 9 rotates by 180
            // and sends the spike right.
            for (int i = 0; i < 18; i++) {
                Vector2 velocity = new Vector2(RNG.NextFloat(-5f, -3.5f), 0);
                Vector2 finalVelocity = Vector2.Transform(velocity, Matrix.CreateRotationZ(MathHelper.ToRadians(20 * i)));
                SpikeProjectile spike = new SpikeProjectile(
                    finalVelocity
                    , 2
                    , Loader.LoadTexture("Enemies/Projectiles/spike1", Loader.ContentGroup.LEVEL)
                    , new Point(6, 3));

                spike.spriteLayer = 1;

                // The spawn point and initialPos are both 8 below the cactus's Position, and
                // SpikeProjectile measures its travel range from initialPos.
                spike.Position = Position + new Vector2(0, 8);
                spike.ignoredTypes.Add(typeof(Enemy));
                spike.initialPos = Position + new Vector2(0, 8);
                // Rotation is the direction of travel in degrees, from Atan2 of the rotated
                // velocity.
                spike.Rotation = MathHelper.ToDegrees((float)Math.Atan2(finalVelocity.Y, finalVelocity.X));
                Sandbox.Self.AddObject(spike);
            }
        }

        void UpdateDed() {
            Velocity = Vector2.Zero;
            // The cactus stays in place until the ded clip finishes, then swaps itself for a
            // DeathAnimation.
            if (animation.currentAnimation.isFinished) {
                Sandbox.Self.AddObject(new DeathAnimation(Position, 1f));
                kill = true;
            }
        }

        void OnFinishHurt() {
            ChangeState("flop");
        }

        public override void CalculateCollisionBounds() {
            // A 24 by 30 box running from 16 left to 8 right of Position and from 4 above to 26
            // below it.
            collisionBounds = new Rectangle(Position.intX() - 16, Position.intY() - 4, 24, 30);
        }

        public override bool Hurt(int damage, int invulTime = 0) {
            // While in hurt it ignores hits, so a second hit cannot restart the clip before the
            // spike ring fires.
            if (currentState.name == "hurt") return false;
            
            // A zero invulTime argument is replaced by the hurt clip's duration, so a hit normally
            // protects the cactus for as long as that clip runs.
            if (invulTime == 0) {
                invulTime = animation.animationList["hurt"].animationDuration;
            }
            if (this.invulTime <= 0 && HP > 0) {
                this.invulTime = invulTime;
                HP -= damage;
                tintTimer = 10;

                // A fatal hit goes to ded and plays the damage sound directly. Otherwise hurt
                // starts and shoot is cleared, so this hurt can fire its own ring.
                if (HP <= 0) {
                    ChangeState("ded");
                    SoundManager.PlaySceneSoundFX("Cacto dano", false);
                }
                else if (currentState.name != "hurt") {
                    ChangeState("hurt");
                    shoot = false;
                }

                return true;
            }
            return false;
        }

        public override void OnCollide(Object2D otherObject) {
            base.OnCollide(otherObject);

            // Contact hurts the hero for 2, except while the death clip plays.
            if (otherObject is Hero hero && currentState.name != "ded") {
                hero.Hurt(2, collisionBounds, true);
            }
        }
    }
}
