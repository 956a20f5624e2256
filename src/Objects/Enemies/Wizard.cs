using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MelneTia.Objects.Enemies
{
    internal class Wizard : Enemy
    {
        private Rectangle teleportArea;

        private int counter;

        public Wizard(Vector2 position, bool facingLeft = false) : base(null, new Animation(Loader.LoadTexture("Enemies/wizard", Loader.ContentGroup.LEVEL)))
        {
            animation.AddAnimationC("idle", 64, 64, 6, 6, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("attack", 64, 64, 8, 5, Animation.LoopType.FixedLastFrame, 0, 64);
            animation.AddAnimationC("hurt", 64, 64, 1, 26, Animation.LoopType.FixedLastFrame, 0, 128);
            AddState("idle", new Action(UpdateIdle));
            AddState("attack", new Action(UpdateAttack));
            AddState("teleport", new Action(UpdateTeleport));
            AddState("hurt", new Action(UpdateHurt));
            Position = position;
            animation.flip = facingLeft ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
            HP = 4;
            ChangeState("idle", true);
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX() - 14, Position.intY() - 24, 28, 48);
        }

        /// <summary>
        /// Finds the floor below the wizard and how far it goes to each side, up to a wall or a gap
        /// </summary>
        public void GetTeleportArea()
        {
            Point p = Position.ToPoint();
            int floor = p.Y;
            while (floor < p.Y + 480 && !Sandbox.Self.PointCast(new Point(p.X, floor)))
                floor += 4;
            int left = p.X, right = p.X;
            while (left > p.X - 240 && Sandbox.Self.PointCast(new Point(left - 8, floor)) && !Sandbox.Self.PointCast(new Point(left - 8, floor - 24)))
                left -= 8;
            while (right < p.X + 240 && Sandbox.Self.PointCast(new Point(right + 8, floor)) && !Sandbox.Self.PointCast(new Point(right + 8, floor - 24)))
                right += 8;
            teleportArea = new Rectangle(left, floor - 48, right - left, 48);
        }

        private void FaceHero()
        {
            animation.flip = Sandbox.Self.hero.Position.X > Position.X ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
        }

        private void UpdateIdle()
        {
            Velocity.X = 0f;
            FaceHero();
            counter++;
            if (counter >= 90 && Vector2.Distance(Sandbox.Self.hero.Position, Position) < 320f)
            {
                counter = 0;
                ChangeState("attack", true);
            }
        }

        private void UpdateAttack()
        {
            if (animation.currentAnimation.isFinished)
            {
                Vector2 hand = Position + new Vector2(animation.flip == SpriteEffects.FlipHorizontally ? 20 : -20, -8);
                Sandbox.Self.AddObject(new WizardProjectile(hand, false));
                ChangeState("teleport", false);
            }
        }

        private void UpdateTeleport()
        {
            counter++;
            if (counter <= 15)
                animation.alpha = 1f - counter / 15f;
            if (counter == 15)
            {
                if (teleportArea.IsEmpty)
                    GetTeleportArea();
                Position.X = RNG.NextInt(teleportArea.Left, teleportArea.Right + 1);
                Position.Y = teleportArea.Bottom - 25;
                FaceHero();
            }
            if (counter > 15)
                animation.alpha = (counter - 15) / 15f;
            if (counter >= 30)
            {
                counter = 0;
                animation.alpha = 1f;
                ChangeState("idle", true);
            }
        }

        private void UpdateHurt()
        {
            Velocity.X = 0f;
            if (animation.currentAnimation.isFinished)
            {
                kill = true;
                Sandbox.Self.AddObject(new DeathAnimation(Position));
            }
        }

        public override bool Hurt(int damage, int invulTime = 0)
        {
            if (this.invulTime > 0 || HP <= 0)
                return false;
            this.invulTime = invulTime;
            HP -= damage;
            tintTimer = 10;
            if (HP <= 0)
            {
                animation.alpha = 1f;
                ChangeState("hurt", true);
            }
            else if (currentState.name != "teleport")
            {
                counter = 0;
                ChangeState("teleport", false);
            }
            return base.Hurt(damage, invulTime);
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is Hero && currentState.name != "hurt")
            {
                (otherObject as Hero).Hurt(2, collisionBounds);
            }
            base.OnCollide(otherObject);
        }
    }
}
