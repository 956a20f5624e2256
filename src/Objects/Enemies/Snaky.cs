/*
 * A small enemy that waits until the hero is within 640 pixels, then walks back and forth. It
 * turns at walls, and also at ledges unless it was built to fall. One point of damage switches it
 * to the dead state: it spawns a death animation, shakes the camera, bounces away from the hero
 * and fades out. Until then, touching it hurts the hero.
 */
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace MelneTia.Objects.Enemies
{
    class Snaky : Enemy
    {
        private bool left;
        private bool falls;

        public Snaky(bool falls) : base(null, new Animation(Loader.LoadTexture("Enemies/snaky", Loader.ContentGroup.LEVEL))) {
            this.animation.AddAnimationC("idle", 40, 20, 1, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
            this.animation.AddAnimationC("walk", 40, 20, 4, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            this.animation.AddAnimationC("ded", 40, 20, 1, 18, Animation.LoopType.FixedLastFrame, 0, 20, 0, 0, null);
            AddState("idle", UpdateIdle);
            AddState("walk", UpdateWalk);
            AddState("ded", UpdateDed);

            HP = 1;
            Offset = new Rectangle(2, 5, -2, -5);
            ChangeState("idle", true);
            this.falls = falls;
            averageGoldDrop = 0f;
            healthDropChance = 0f;
        }

        private void UpdateIdle() {
            // Once it is in walk, nothing switches it back to idle.
            if (Vector2.Distance(Sandbox.Self.hero.Position, Position) < 640)
                ChangeState("walk", true);
        }

        private void UpdateWalk() {
            if (left) {
                Velocity.X = -1;
                animation.flip = SpriteEffects.None;
            } else {
                Velocity.X = 1;
                animation.flip = SpriteEffects.FlipHorizontally;
            }
            // Probes look only on the side it is facing. The ledge probe is 4 pixels below the
            // leading bottom corner, and the wall probe is 2 pixels ahead at mid-height.
            if (left) {
                if (!falls && !Sandbox.Self.PointCast(new Point(collisionBounds.Left, collisionBounds.Bottom + 4)))
                    left = false;
                // The wall check runs after the ledge check, so a wall also turns it even when the
                // ledge check has already flipped it.
                if (Sandbox.Self.PointCast(new Point(collisionBounds.Left - 2, collisionBounds.Center.Y))) {
                    left = false;
                    return;
                }
            } else {
                if (!falls && !Sandbox.Self.PointCast(new Point(collisionBounds.Right, collisionBounds.Bottom + 4)))
                    left = true;
                if (Sandbox.Self.PointCast(new Point(collisionBounds.Right + 2, collisionBounds.Center.Y)))
                    left = true;
            }
        }

        private void UpdateDed() {
            // Sideways and vertical speed shrink each frame while alpha drops by 0.05, so from an
            // alpha of 1 it is removed after 20 updates.
            Velocity.X *= 0.9f;
            Velocity.Y *= 0.8f;
            animation.alpha -= 0.05f;
            if (animation.alpha <= 0)
                kill = true;
        }

        public override void CalculateCollisionBounds() {
            // The box is 32 by 10 pixels. Its left edge is 20 pixels left of Position, and its top
            // is at Position.Y.
            collisionBounds = new Rectangle(Position.intX() - 20, Position.intY(), 32, 10);
        }

        public override bool Hurt(int damage, int invulTime=0) {
            Rectangle heroRect = Sandbox.Self.hero.collisionBounds;
            // A zero argument means the default: invulnerability then lasts as long as the ded
            // animation.
            if (invulTime == 0)
                invulTime = (int)animation.animationList["ded"].animationDuration;

            // Hits landing while this.invulTime is above zero are ignored and return false.
            if (this.invulTime == 0 && currentState.name != "dying") {
                this.invulTime = invulTime;
                HP -= damage;
                this.tintTimer = 10;
                if (HP <= 0) {
                    if (currentState.name != "ded") {
                        ChangeState("ded", true);
                        Sandbox.Self.AddObject(new DeathAnimation(Position, 0.5f));
                        Sandbox.Self.cameraManager.ShakeCamera(2, 3, false, false);
                        // It bounces upward and away from the side the hero is on: left when the
                        // hero's centre is to its right.
                        if (heroRect.Center.X > collisionBounds.Center.X) { Velocity.X = -1; Velocity.Y = -3;
                        } else { Velocity.X = 1; Velocity.Y = -3; }
                    }
                }
                flinchInvulTime = 120;
                return true;
            }
            return false;
        }

        public override void OnCollide(Object2D otherObject) {
			// Contact damage stops once it is in the ded state, so a fading corpse is harmless.
			if (currentState.name != "ded")
				if (otherObject is Hero)
					(otherObject as Hero).Hurt(1, collisionBounds, true);
			base.OnCollide(otherObject);
		}
	}
}
