/*
 * A full-screen white flash that also brightens the scene lighting. The constructor saves the
 * ambient colour once and sets it to white. Update holds for durationFrames frames, then lowers
 * alpha by alphaDecay per frame while blending the ambient colour back. The flash kills itself at
 * alpha 0, and OnDestroy restores the saved colour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;

namespace MelneTia.Objects
{
    class ScreenFlash : Object2D
    {
        int durationFrames;
        int counter = 0;

        float alphaDecay;

        /// <summary>
        /// Static, so overlapping flashes keep the colour saved by the first one instead of saving
        /// white.
        /// </summary>
        private static Color? storedColor = null;

        public ScreenFlash(int durationFrames, float alphaDecay) : base(Loader.LoadTexture("pixel", Loader.ContentGroup.LEVEL))
        {
            this.alphaDecay = alphaDecay;

            this.durationFrames = durationFrames;
            this.spriteLayer = 4;
            if (Scenes.Sandbox.Self.lighting != null && !storedColor.HasValue)
            {
                storedColor = Sandbox.Self.lighting.AmbientColor;
                Sandbox.Self.lighting.AmbientColor = Color.White;
            }
        }

        public override void OnDestroy()
        {
            if (storedColor.HasValue)
            {
                Sandbox.Self.lighting.AmbientColor = storedColor.Value;
            }
            storedColor = null;
        }

        public override void Update(GameTime gameTime)
        {
            if (counter < durationFrames)
            {
                counter++;
            }
            else
            {
                // For example, alphaDecay 0.05 removes 1.0 of alpha in 20 frames.
                alpha -= alphaDecay;
                if (storedColor.HasValue && Sandbox.Self != null && Sandbox.Self.lighting != null)
                {
                    Sandbox.Self.lighting.AmbientColor = Color.Lerp(storedColor.Value, Color.White, alpha);
                }
                if (alpha <= 0)
                {
                    kill = true;
                }
            }
            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The pixel texture is stretched over the camera bounds.
            spriteBatch.Draw(texture, Sandbox.Self.camera.GetCameraBounds(), Color.White * alpha);
        }
    }
}
