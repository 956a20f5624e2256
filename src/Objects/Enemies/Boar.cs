/*
 * Drives a boar enemy through a state machine whose update methods are registered by name in the
 * constructor, each state having an animation clip of the same name. It waits in idle until the
 * hero is within 800 units. It then alternates between standing in idle2 and walking in patrol on
 * timers, and both of these call VerifyLineOfSight to start a prep-then-charge attack when the
 * hero is ahead. A charge runs until hitStuff is set by a ledge, a stall or a frontal collision,
 * and recover then returns to idle2. Hurt interrupts any state and ends either in idle2 facing the
 * hero or in death.
 */
using MelneTia.Core;
using MelneTia.Engine.Tilemap;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Enemies
{
    class Boar : Enemy {
        Rectangle losL;
        Rectangle losR;
        /// <summary>
        /// Set by the ledge, stall and frontal-collision checks, but only UpdateCharge acts on it;
        /// OnFinishPrep clears it so that a hit registered while idle or patrolling does not end a
        /// new charge at once.
        /// </summary>
        bool hitStuff;
        /// <summary>
        /// Kept in step with animation.flip: the unflipped sprite is used for LEFT and
        /// FlipHorizontally for RIGHT.
        /// </summary>
        Object2D.Facing facing;
        /// <summary>
        /// Updates left in the current idle2 or patrol phase; the first idle2 phase lasts 60, and
        /// later phases use a fresh RNG.NextInt(120, 240) value.
        /// </summary>
        int patrolTime;
        bool left;
        /// <summary>
        /// Channel of the last Javali bufando sound, kept so it can be stopped when idle2 gives way
        /// to patrol.
        /// </summary>
        FMOD.Channel gronf;
        /// <summary>
        /// Consecutive charge updates whose integer X did not change compared with lastPosX; five
        /// in a row count as being stuck.
        /// </summary>
        int stuckCounter;
        float lastPosX;

        public Boar() : base(null, new Animation(Loader.LoadTexture("Enemies/boar", Loader.ContentGroup.LEVEL))) {
            animation.AddAnimationC("idle2", 82, 58, 18, 6, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("patrol", 82, 58, 5, 8, Animation.LoopType.InfiniteLoop, 0, 174);
            animation.AddAnimationC("idle", 82, 58, 1, 6, Animation.LoopType.FixedLastFrame);
            // prep and recover leave through their finish callbacks, so those two states advance
            // on animation time rather than in their update methods.
            animation.AddAnimationC("prep", 82, 58, 6, 6, Animation.LoopType.FixedLastFrame, 0, 58, onFinishAnimation: OnFinishPrep);
            animation.AddAnimationC("charge", 82, 58, 5, 6, Animation.LoopType.InfiniteLoop, 492, 58);
            animation.AddAnimationC("recover", 82, 58, 3, 6, Animation.LoopType.FixedLastFrame, 902, 58, onFinishAnimation: () => ChangeState("idle2", true));
            animation.AddAnimationC("hurt", 82, 58, 1, 36, Animation.LoopType.FixedLastFrame, 0, 116);

            AddState("idle", UpdateIdle);
            AddState("patrol", UpdatePatrol);
            AddState("idle2", UpdateIdle2);
            AddState("prep", () => { Velocity.X = 0; });
            AddState("charge", UpdateCharge);
            AddState("recover", UpdateRecover);
            AddState("hurt", UpdateHurt);
            // Starts in idle, which only watches the hero's distance.
            ChangeState("idle", true);
            HP = 6;

            SoundManager.CreateSound("Javali bufando", @"Content/Sound/Level 5/Javali bufando.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Javali ataque", @"Content/Sound/Level 5/Javali ataque.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Javali dano", @"Content/Sound/Level 5/Javali dano.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            patrolTime = 60;
            facing = Object2D.Facing.LEFT;
        }

        void OnFinishPrep() {
            SoundManager.PlaySceneSoundFX("Javali ataque", false).setVolume(.5f);
            hitStuff = false;
            ChangeState("charge", true);
        }

        void UpdateIdle() {
            Velocity.X = 0;
            // Distance is measured between Position points, not bounds; until the hero comes
            // within 800 the boar stands still and plays no sound.
            if (Vector2.Distance(Sandbox.Self.hero.Position, Position) < 800) {
                ChangeState("idle2", true);
            }
        }

        void UpdateIdle2() {
            Velocity.X = 0;
            // Requiring timeCounter to be 1 keeps the sound from restarting on every update, and
            // it plays only while onScreen.
            if (animation.timeCounter == 1 && onScreen) {
                gronf = SoundManager.PlaySceneSoundFX("Javali bufando", false);
                gronf.setVolume(.6f);
            }

            if (patrolTime > 0) {
                patrolTime--;
            }
            else {
                // gronf holds a default handle until a sound has played, so hasHandle guards the
                // stop call.
                if (gronf.hasHandle()) {
                    gronf.stop();
                }
                ChangeState("patrol", true);
                // The new patrol length is drawn after ChangeState, and VerifyLineOfSight below
                // can still switch straight to prep on this update.
                patrolTime = RNG.NextInt(120, 240);
            }

            VerifyLineOfSight();
        }

        void VerifyLineOfSight() {
            // The right box starts at the right edge and the left box ends at the left edge; for
            // example, bounds spanning X 76 to 124 give losR 124 to 364 and losL -164 to 76.
            losR = new Rectangle(collisionBounds.Right, collisionBounds.Top, 240, collisionBounds.Height);
            losL = new Rectangle(collisionBounds.Left - 240, collisionBounds.Top, 240, collisionBounds.Height);

            // Only the box on the current facing side is tested. The downward cast at that leading
            // edge must also return true, which is the same check whose failure turns the boar
            // round on patrol, so a charge does not start at a ledge.
            if (facing == Object2D.Facing.LEFT
                && losL.Intersects(Sandbox.Self.hero.collisionBounds)
                && Sandbox.Self.LineCastSlope(
                    new Vector2(collisionBounds.Left, collisionBounds.Bottom),
                    new Vector2(collisionBounds.Left, collisionBounds.Bottom + 24), 24)) {
                animation.flip = SpriteEffects.None;
                facing = Object2D.Facing.LEFT;
                ChangeState("prep", true);
            }

            if (facing == Object2D.Facing.RIGHT
                && losR.Intersects(Sandbox.Self.hero.collisionBounds)
                && Sandbox.Self.LineCastSlope(
                    new Vector2(collisionBounds.Right, collisionBounds.Bottom),
                    new Vector2(collisionBounds.Right, collisionBounds.Bottom + 24), 24)) {
                animation.flip = SpriteEffects.FlipHorizontally;
                facing = Object2D.Facing.RIGHT;
                ChangeState("prep", true);
            }
        }

        void UpdatePatrol() {
            // The timer is checked first; velocity is still set below on the update that switches
            // to idle2, and idle2 zeroes it on the next update.
            if (patrolTime > 0) {
                patrolTime--;
            }
            else {
                ChangeState("idle2", true);
                patrolTime = RNG.NextInt(120, 240);
            }

            // Velocity and facing come from left before the edge checks run, so a reversal found
            // below takes effect on the next update.
            if (left) {
                Velocity.X = -2f;
                animation.flip = SpriteEffects.None;
                facing = Object2D.Facing.LEFT;
            }
            else {
                Velocity.X = 2f;
                animation.flip = SpriteEffects.FlipHorizontally;
                facing = Object2D.Facing.RIGHT;
            }

            bool blocked;
            if (left) {
                // A false downward cast at the leading edge means there is no ground ahead, so the
                // boar turns back.
                if (!Sandbox.Self.LineCastSlope(
                    new Vector2(collisionBounds.Left, collisionBounds.Bottom),
                    new Vector2(collisionBounds.Left, collisionBounds.Bottom + 24), 24)) {
                    left = false;
                }

                // PointCast 2 px beyond the leading edge at mid-height returning true with blocked
                // false also turns it back.
                if (Sandbox.Self.PointCast(new Point(collisionBounds.Left - 2, collisionBounds.Center.Y), out blocked) && !blocked) {
                    left = false;
                }
            }
            else {
                if (!Sandbox.Self.LineCastSlope(
                    new Vector2(collisionBounds.Right, collisionBounds.Bottom),
                    new Vector2(collisionBounds.Right, collisionBounds.Bottom + 24), 24)) {
                    left = true;
                }

                if (Sandbox.Self.PointCast(new Point(collisionBounds.Right + 2, collisionBounds.Center.Y), out blocked) && !blocked) {
                    left = true;
                }
            }

            VerifyLineOfSight();
        }

        void UpdateCharge() {
            // Charge speed is 4 per update, twice the patrol speed, and here the same ledge check
            // ends the charge instead of turning the boar.
            if (facing == Object2D.Facing.LEFT) {
                Velocity.X = -4f;
                if (!Sandbox.Self.LineCastSlope(
                    new Vector2(collisionBounds.Left, collisionBounds.Bottom),
                    new Vector2(collisionBounds.Left, collisionBounds.Bottom + 24), 24)) {
                    hitStuff = true;
                }
            }
            else {
                Velocity.X = 4f;
                if (!Sandbox.Self.LineCastSlope(
                    new Vector2(collisionBounds.Right, collisionBounds.Bottom),
                    new Vector2(collisionBounds.Right, collisionBounds.Bottom + 24), 24)) {
                    hitStuff = true;
                }
            }

            // Integer parts are compared, so sub-pixel drift counts as stuck: X going from 100.3
            // to 100.9 keeps stuckCounter rising, and five such updates in a row end the charge.
            // lastPosX starts at 0, so the first comparison is against that value.
            if ((int)lastPosX == (int)Position.X) {
                stuckCounter++;
                if (stuckCounter >= 5) {
                    hitStuff = true;
                    stuckCounter = 0;
                }
            }
            else {
                stuckCounter = 0;
            }
            lastPosX = Position.X;

            // OnCollide can also set hitStuff, so the flag is read after all the local checks.
            if (hitStuff) {
                ChangeState("recover", true);
            }
        }

        void UpdateRecover() {
            Velocity.X = 0;
        }

        void UpdateHurt() {
            // A dying boar keeps its knock-back X speed until it lands, while a living one stands
            // still.
            if (HP > 0 || OnGround) {
                Velocity.X = 0;
            }

            if (animation.timeCounter == 1) {
                SoundManager.PlaySceneSoundFX("Javali dano", false).setVolume(.6f);
            }

            // On survival the boar turns toward the hero before idle2, so the next
            // VerifyLineOfSight checks the side the hero is on. On death it removes itself and
            // leaves a DeathAnimation at its position.
            if (animation.currentAnimation.isFinished) {
                if (HP > 0) {
                    if (Sandbox.Self.hero.Position.X < Position.X) {
                        facing = Object2D.Facing.LEFT;
                        animation.flip = SpriteEffects.None;
                    }
                    else {
                        facing = Object2D.Facing.RIGHT;
                        animation.flip = SpriteEffects.FlipHorizontally;
                    }
                    ChangeState("idle2", true);
                }
                else {
                    kill = true;
                    Sandbox.Self.AddObject(new DeathAnimation(Position, 1f));
                }
            }
        }

        public override bool Hurt(int damage, int invulTime = 0) {
            // A positive invulTime rejects the hit and returns false. An accepted hit replaces
            // invulTime with the argument, which defaults to 0, so the next hit is not blocked by
            // default.
            if (this.invulTime > 0) return false;

            Rectangle heroBounds = Sandbox.Self.hero.collisionBounds;
            this.invulTime = invulTime;
            tintTimer = 10;
            HP -= damage;
            // Every accepted hit, fatal or not, enters hurt, and UpdateHurt decides between
            // recovery and death when the clip ends.
            ChangeState("hurt", true);

            if (HP <= 0) {
                // A fatal hit pops the boar up at -3 Y and moves it 1 X away from the hero's side;
                // a hero center to the right gives -1 X.
                if (heroBounds.Center.X > collisionBounds.Center.X) {
                    Velocity.X = -1f;
                    Velocity.Y = -3f;
                }
                else {
                    Velocity.X = 1f;
                    Velocity.Y = -3f;
                }
            }

            return true;
        }

        public override void OnCollide(Tile tile) {
            base.OnCollide(tile);
        }

        public override void OnCollide(Object2D otherObject) {
            if (otherObject is Hero hero) {
                // Touching the hero hurts it for 2 on every collision call, whatever the boar's
                // state.
                hero.Hurt(2, collisionBounds, true);
            }

            // PointCast in the movement direction checks that the other object is in front, so a
            // solid object or the hero ahead sets hitStuff, which ends a charge.
            if (otherObject.isSolid || otherObject is Hero) {
                if (Velocity.X < 0 && PointCast(Object2D.Facing.LEFT, otherObject)) {
                    hitStuff = true;
                }
                if (Velocity.X > 0 && PointCast(Object2D.Facing.RIGHT, otherObject)) {
                    hitStuff = true;
                }
            }

            base.OnCollide(otherObject);
        }

        public override void CalculateCollisionBounds() {
            // A 48 by 40 box centred horizontally on Position, running from 11 above it to 29
            // below it.
            collisionBounds = new Rectangle(Position.intX() - 24, Position.intY() - 11, 48, 40);
        }

        public override void Draw(SpriteBatch spriteBatch) {
            base.Draw(spriteBatch);
        }
    }
}
