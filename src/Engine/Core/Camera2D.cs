/*
 * Keeps a 2D camera whose target position is clamped to level bounds each frame, while a separate
 * draw position eases toward it and becomes the translation used for world drawing. Update must
 * run each frame before the other methods are used, because effectiveDrawPosition is only
 * recomputed there. The screen mapping, the transform matrix, the camera bounds and the tile
 * windows all read effectiveDrawPosition. SetPosition and OverridePosition move only the target,
 * while HardsetPosition jumps the draw position too.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MelneTia.Core;
using MelneTia.Scenes;

namespace MelneTia.Engine.Core
{
    class Camera2D
    {
        public delegate double TweenEquation(double t, double a, double b, double c);
        TweenEquation easingEquation = Tween.Linear;

        public Vector2 position = Vector2.Zero;
        Vector2 lastPosition = Vector2.Zero;
        Vector2 drawPosition = Vector2.Zero;

        Vector2 overridedPosition = Vector2.Zero;

        public Vector2 shakeOffset = Vector2.Zero;
		
        public Vector3 CameraOffset;
        
        /// <summary>
        /// Fraction of the remaining gap the draw position covers per Update; at 0.045 a 100-pixel
        /// gap shrinks to 95.5 after one frame.
        /// </summary>
        public float tweenFactor = 0.045f;

        public bool isOverrided = false;

        public Vector3 effectiveDrawPosition = Vector3.Zero;
        public Vector2 minBounds = Vector2.Zero;
        public Vector2 maxBounds = Vector2.Zero;
        public Vector3 DebugOffset = Vector3.Zero;
        public Camera2D()
        {
            drawPosition = position = new Vector2(426, 240);
        }

        public void Update()
        {
            // While the flag is set, the override replaces any SetPosition on every frame; nothing
            // in this class clears it, only assigning isOverrided false releases it.
            if (isOverrided)
            {
                position = overridedPosition;
            }

            // Keeps the target 426 pixels inside the horizontal bounds and 180 inside the vertical
            // ones, so the view edge stays within minBounds and maxBounds.
            position.X = MathHelper.Clamp(position.X, (minBounds.X + 426), (maxBounds.X - 426));
            position.Y = MathHelper.Clamp(position.Y, (minBounds.Y + 180), (maxBounds.Y - 180));

            drawPosition = Vector2.Lerp(drawPosition, position, tweenFactor);

            // Shake is added after the easing step and stays in drawPosition, so it becomes the
            // starting point of the next frame's Lerp.
            drawPosition += shakeOffset;
            if (MelneTia.Core.SceneManagement.SceneManager.current is Sandbox)
                drawPosition = Vector2.Clamp(drawPosition, new Vector2(426, 180), Sandbox.Self.GetTilemapSize() - new Vector2(426, 180));
            // Puts drawPosition at screen point (426,180), the centre of the 853x360 view;
            // drawPosition (1000,500) gives (-574,-320) before the debug and CameraOffset terms,
            // with int casts keeping whole pixels.
            effectiveDrawPosition = new Vector3((int)(426 - (int)drawPosition.X), (int)(180 -(int)drawPosition.Y), 0) + DebugOffset + CameraOffset;

            // Recorded after clamping, so getMovimentDelta only reports changes to position made
            // after this Update returns.
            lastPosition = position;

            //When debugging, provides a way to move the camera with the keyboard
            if (HeroGame.DebugMode)
            {
                if (Keyboard.GetState().IsKeyDown(Keys.NumPad8))
                    DebugOffset.Y += 1;
                if (Keyboard.GetState().IsKeyDown(Keys.NumPad2))
                    DebugOffset.Y -= 1;
                if (Keyboard.GetState().IsKeyDown(Keys.NumPad4))
                    DebugOffset.X += 1;
                if (Keyboard.GetState().IsKeyDown(Keys.NumPad6))
                    DebugOffset.X -= 1;
                if (Keyboard.GetState().IsKeyDown(Keys.NumPad5))
                    DebugOffset = Vector3.Zero;
            }
        }

        /// <summary>
        /// Adds effectiveDrawPosition, the same shift the transform matrix applies; with
        /// translation (-574,-320), world (1000,500) maps to screen (426,180).
        /// </summary>
        public Vector2 ObjectPositionOnScreen(Vector2 objectPosition)
        {
            return new Vector2(objectPosition.X - effectiveDrawPosition.X * -1, objectPosition.Y - effectiveDrawPosition.Y * -1);
        }

        public Matrix CalculateTransformMatrix()
        {
            return Matrix.CreateTranslation(effectiveDrawPosition);
        }

        public void SetPosition(Vector2 position)
        {
            this.position.X = position.X;
            this.position.Y = position.Y;
        }

        /// <summary>
        /// Sets target and draw position together so no easing happens, after raising each
        /// coordinate to at least (426,240).
        /// </summary>
        public void HardsetPosition(Vector2 newPosition)
        {
            newPosition = Vector2.Max(newPosition, new Vector2(426, 240));
            position = drawPosition = newPosition;
        }

        public void OverridePosition(Vector2 position)
        {
            overridedPosition = position;
            isOverrided = true;
        }

        public Vector2 GetPosition()
        {
            return drawPosition;
        }

        public Vector2 getMovimentDelta()
        {
            return (position - lastPosition);
        }

        /// <summary>
        /// Turns the view's top-left world point, backed off 2 pixels, into a tile index clamped at
        /// zero and returns a fixed 55x24-tile window from it; translation (-574,-320) with
        /// 16-pixel tiles starts at tile (35,19).
        /// </summary>
        public Rectangle GetRelevantTiles(int tileSize, Point maxPoint)
        {
            Rectangle cameraBounds = new Rectangle((int)effectiveDrawPosition.X, (int)effectiveDrawPosition.Y, 853, 360);
            Point offset = new Point((-cameraBounds.Left - 2) / tileSize, (-cameraBounds.Top - 2) / tileSize);
            offset.X = Math.Max(0, offset.X);
            offset.Y = Math.Max(0, offset.Y);
            return new Rectangle(offset.X, offset.Y, 55, 24);
        }
        
        /// <summary>
        /// Same start tile without the zero clamp, grown by excessX tiles on each side and excessY
        /// above and below, then cut to the Sandbox tilemap; start (35,19) with excess 2 gives
        /// (33,17,59,28) before the intersection.
        /// </summary>
        public Rectangle GetRelevantTiles(int tileSize, int excessX, int excessY)
        {
            Rectangle cameraBounds = new Rectangle((int)effectiveDrawPosition.X, (int)effectiveDrawPosition.Y, 853, 360);
            Point offset = new Point((-cameraBounds.Left - 2) / tileSize, (-cameraBounds.Top - 2) / tileSize);
            Rectangle relevantRect = new Rectangle(offset.X, offset.Y, 55, 24);
            Rectangle tilemapRectangle = new Rectangle(0, 0, Sandbox.Self.tilemap.width, Sandbox.Self.tilemap.height);
            relevantRect.Inflate(excessX, excessY);
            return Rectangle.Intersect(relevantRect, tilemapRectangle);
        }

        public Rectangle GetCameraBounds()
        {
            return new Rectangle(-(int)effectiveDrawPosition.X, -(int)effectiveDrawPosition.Y, 853, 360);
        }

        public Rectangle GetCameraBounds1284()
        {
            return new Rectangle(-(int)effectiveDrawPosition.X, -(int)effectiveDrawPosition.Y, 1284, 360);
        }
    }
}
