/*
 * A solid wall that rises by its own texture height while its switch is off and sinks back to its
 * start while the switch is on, moving 2 pixels per update. A sand-splash animation advances while
 * it moves.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using System;

namespace MelneTia.Objects.GameObjects
{
    class DesertWall : Object2D
    {
        Switch targetSwitch;

        Vector2 initialPosition;
        Vector2 targetPosition;

        Animation sandSplash;

        bool draw;

        public DesertWall(String targetSwitch, Vector2 initialPosition) : base(Loader.LoadTexture("Objects/desert_wall", Loader.ContentGroup.LEVEL))
        {
            this.initialPosition = initialPosition;
            this.Position = initialPosition;
            this.targetSwitch = SwitchManager.local.GetSwitch(targetSwitch);

            isSolid = true;
            collidesWithSolid = false;
            setOrigin(0, 0);

            // The raised position is one full texture height above the start.
            targetPosition = initialPosition - new Vector2(0, this.texture.Height);

            this.sandSplash = new Animation(Loader.LoadTexture("Objects/sandSplash", Loader.ContentGroup.LEVEL));
            sandSplash.AddAnimationC("splash", 46, 28, new int[] { 0, 5, 6 }, 8, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            sandSplash.SetAnimation("splash", false);

            this.spriteLayer = 0;
        }

        public override void CalculateCollisionBounds()
        {
            this.collisionBounds = new Rectangle(Position.intX(), Position.intY(), texture.Width, texture.Height);
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(gameTime);

            draw = false;

            if (!targetSwitch.value)
            {
                if (Position.Y > targetPosition.Y)
                {
                    this.Position.Y -= 2f;
                    this.sandSplash.Update();
                    draw = true;
                }
            }
            else
            {
                if (Position.Y < initialPosition.Y)
                {
                    this.Position.Y += 2f;
                    this.sandSplash.Update();
                    draw = true;
                }
            }

            if (!draw)
            {
                this.sandSplash.timeCounter = 17;
                this.sandSplash.Update();
            }
        }

        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            // The splash is drawn at a fixed point, 4 pixels left of and 28 pixels above the
            // starting position, not at the wall's current position.
            sandSplash.Draw(spriteBatch, initialPosition + new Vector2(-4, -28));
        }
    }
}
