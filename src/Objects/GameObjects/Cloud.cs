/*
 * A floating platform that moves 1 pixel per update toward a point climbHeight below its start
 * (above it for negative heights) while the hero stands on it. Once the hero leaves, it returns 1
 * pixel per update. It is solid only while moving toward the target and semi-solid otherwise, and
 * it bobs 2 pixels up and down through drawOffset.
 */
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MelneTia.Objects.GameObjects
{
    class Cloud : Object2D
    {
        float climbHeight;
        float sinCounter;

        bool triggered;

        Vector2 targetPosition;
        Vector2 initialPosition;

        public Cloud(float moveHeight, Vector2 position) : base(Loader.LoadTexture("Objects/cloud", Loader.ContentGroup.LEVEL))
        {
            climbHeight = moveHeight;
            this.isSemiSolid = true;
            this.setOrigin(0, 0);
            this.spriteLayer = 3;

            this.Position = initialPosition = position;
            targetPosition = position;
            targetPosition.Y += moveHeight;

            this.ignoreCollisionWith.Add(typeof(Cloud));
        }

        public override void CalculateCollisionBounds()
        {
            // Only a 95x16 strip starting 8 pixels below the position collides.
            this.collisionBounds = new Rectangle(Position.intX(), Position.intY() + 8, 95, 16);
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Reset on each update; only the moving branch sets it again, and isSemiSolid is set
            // to its inverse.
            this.isSolid = false;

            if (triggered && !Sandbox.Self.hero.PointCast(Facing.DOWN, this))
            {
                triggered = false;
            }

            // Movement stops once the position is within 1 pixel of the target.
            if (triggered && Vector2.Distance(this.Position, targetPosition) > 1f)
            {
                this.Position.Y += climbHeight > 0 ? 1 : -1;
                this.isSolid = true;
            }

            if (!triggered && Vector2.Distance(this.Position, initialPosition) > 1f)
            {
                this.Position.Y = this.Position.Y.StepTowards(initialPosition.Y, 1f);
            }

            this.isSemiSolid = !isSolid;

            sinCounter += 0.05f;

            drawOffset = new Vector2(0f, (float)(Math.Sin(sinCounter) * 2));
            base.Update(gameTime);
        }

        public override void OnCollide(Object2D otherObject)
        {
            base.OnCollide(otherObject);

            // A cloud with climbHeight 0 is never triggered and stays where it is.
            if (Math.Abs(climbHeight) > 0 && otherObject is Hero && (otherObject as Hero).PointCast(Facing.DOWN, this))
            {
                triggered = true;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}
