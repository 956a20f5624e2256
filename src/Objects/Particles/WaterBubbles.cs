/*
 * Bubble that starts at a random X on the bottom edge of a WaterArea. It rises at a speed set by
 * its random size index, sways sideways, and is removed once outside the area's bounds.
 */
using System;
using MelneTia.Engine.Core.Particles;
using MelneTia.Objects.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Particles
{
    public class WaterBubbles : Particle
    {
        private int _bolhaID;
        private WaterArea _waterArea;
        private float variation;

        public WaterBubbles(WaterArea waterArea, int upperBubble = 5) :
            base(Loader.Load<Texture2D>("Particles/bolha_4"),
                new Vector2(RNG.NextInt(waterArea.collisionBounds.Left, waterArea.collisionBounds.Right),
                    waterArea.collisionBounds.Bottom))
        {
            _bolhaID = RNG.NextInt(1, upperBubble);
            // Replaces the base constructor's bolha_4 with the chosen texture, so sourceRectangle
            // and origin are reset from it.
            texture = Loader.Load<Texture2D>("Particles/bolha_" + _bolhaID);

            sourceRectangle = texture.Bounds;
            origin = new Vector2(texture.Bounds.Width / 2, 0);
            // Larger indices rise faster: index 3 gives -1 per update. Since the sway in Update is
            // also scaled by this speed, faster bubbles sway wider.
            velocity.Y = -_bolhaID / 3f;

            _waterArea = waterArea;
        }

        public override void Update()
        {
            variation += velocity.Y / 15;
            position.X += (float) Math.Sin(variation) * velocity.Y * .5f;

            base.Update();
        }

        public override bool IsKill()
        {
            return !_waterArea.collisionBounds.Contains(position.ToPoint());
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}
