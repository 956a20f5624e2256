/*
 * Draws a slowly cycling aurora backdrop that scrolls with parallax behind the level. Update
 * advances a counter that picks the current and next of four frames and crossfades their alphas.
 * Draw reads that state and tiles the pair of frames twice, side by side, over the camera view.
 * LockY pins the aurora vertically instead of letting it follow the camera.
 */
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects
{
    class Aurora : Object2D
    {
        float scrollFactor;
        float verticalScrollFactor;
        Vector2 offset;
        Vector2 pos1, pos2, pos3, pos4;
        Rectangle drawRect;
        public bool LockY;
        public bool LoopY;

        List<Texture2D> textures;

        float counter = 0;

        float a1, a2;
        /// <summary>
        /// Changing the frame index restarts the crossfade: the outgoing frame goes back to full
        /// opacity and the incoming one to transparent.
        /// </summary>
        int _t1; int t1
        {
            get { return _t1; }
            set
            {
                if (_t1 != value)
                {
                    a1 = 1;
                    a2 = 0;
                }
                _t1 = value;
            }
        }
        int t2;
        /// <summary>
        /// This is the step per update for the counter and both alphas, so each frame lasts 1 /
        /// 0.005 = 200 updates while a1 falls from 1 to 0 and a2 rises from 0 to 1.
        /// </summary>
        float auroration = 0.005f;
        public Aurora() : base(null)
        {
            textures = new List<Texture2D>();
            for (int i = 1; i <= 4; i++)
            {
                textures.Add(Loader.LoadTexture("Levels/6/aurora/" + i.ToString(), Loader.ContentGroup.LEVEL));
            }
            spriteLayer = 0;
            a1 = 1;
            a2 = 0;
            scrollFactor = 0.8f;
            verticalScrollFactor = 0.95f;
            offset.Y = 330;
            offset.X =textures[0].Width/2;
        }

        public override void Update(GameTime gameTime)
        {
            counter += auroration;
            // t1 is set before the alphas move, so a frame change resets them first. For example,
            // counter 2.4 gives frames 2 and 3, and counter 3.7 gives frames 3 and 0.
            t1 = (int)counter % 4;
            t2 = (t1 + 1) % 4;
            a1 -= auroration; a2 += auroration;
            if (counter > 4) { counter -= 4; }
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Draw2(spriteBatch);
        }

        void Draw2(SpriteBatch spriteBatch)
        {
            // The negated camera position is scaled by 0.8 across and 0.95 down, so the aurora
            // moves slower than the foreground.
            Vector2 hC = -Sandbox.Self.camera.effectiveDrawPosition.ToVector2();
            if (!LockY)
            { pos1 = offset + new Vector2((int)(hC.intX() * scrollFactor - 426), (int)((hC.intY() - 180) * verticalScrollFactor)); }
            else
            { pos1 = offset + new Vector2((int)(hC.intX() * scrollFactor - 426), 0); }
            drawRect = new Rectangle(pos1.intX(), pos1.intY(), textures[t1].Width, textures[t1].Height);
            Rectangle cam = Sandbox.Self.camera.GetCameraBounds();
            // Shift the tile by whole texture widths until it overlaps the camera horizontally,
            // however far the camera has scrolled.
            while (drawRect.Right < cam.Left)
            {
                pos1.X = pos1.X + textures[t1].Width;
                drawRect = new Rectangle(pos1.intX(), pos1.intY(), textures[t1].Width, textures[t1].Height);
            }
            while (drawRect.Left > cam.Right)
            {
                pos1.X = pos1.X - textures[t1].Width;
                drawRect = new Rectangle(pos1.intX(), pos1.intY(), textures[t1].Width, textures[t1].Height);
            }

            pos2 = pos1;
            pos2.X = pos2.X + textures[t1].Width;

            // Each tile draws the current frame with the next one over it at complementary alphas,
            // which produces the crossfade.
            spriteBatch.Draw(textures[t1], pos1, Color.White * a1);
            spriteBatch.Draw(textures[t2], pos1, Color.White * a2);
            spriteBatch.Draw(textures[t1], pos2, Color.White * a1);
            spriteBatch.Draw(textures[t2], pos2, Color.White * a2);
        }
    }
}
