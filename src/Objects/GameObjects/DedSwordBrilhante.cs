/*
 * A standing sword sprite that can play a chain of shine animations. Each one hands off to the
 * next through its end callback: startBrilho, then midBrilho, then brilhando, then brilhandoEnd,
 * which loops forever. It starts on the still frame "normal" and shares DedSword's name and
 * collision box.
 */
using MelneTia.Objects;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static System.Math;
using MelneTia.Core;
using MelneTia.Objects.GameObjects;

namespace MelneTia.Objects.GameObjects
{
    internal class DedSwordBrilhante : AnimatedObject
    {
        public DedSwordBrilhante(Vector2 pos) : base(Loader.LoadTexture("Objects/espada_brilhando", Loader.ContentGroup.LEVEL))
        {
            isSolid = false;
            collidesWithSolid = false;
            Position = pos;
            
            // The sheet holds 10 frames in one row, so each frame is a tenth of its width.
            animation.AddAnimationC("normal", animation.spriteSheet.Width/10, animation.spriteSheet.Height, 1, 20, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
            // Each stage plays forward and then backward over more frames than the last: 4, then
            // 8, then all 10.
            animation.AddAnimationC("startBrilho", animation.spriteSheet.Width/10, animation.spriteSheet.Height, new[] { 0, 1, 2, 3, 3, 2, 1, 0 }, 4, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, () => animation.SetAnimation("midBrilho", false));
            animation.AddAnimationC("midBrilho", animation.spriteSheet.Width/10, animation.spriteSheet.Height, new[] { 0, 1, 2, 3, 4, 5, 6, 7, 7, 6, 5, 4, 3, 2, 1, 0 }, 4, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, () => animation.SetAnimation("brilhando", false));
            animation.AddAnimationC("brilhando", animation.spriteSheet.Width/10, animation.spriteSheet.Height, new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0 }, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, () => animation.SetAnimation("brilhandoEnd", false));
            animation.AddAnimationC("brilhandoEnd", animation.spriteSheet.Width/10, animation.spriteSheet.Height, new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0 }, 4, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            animation.SetAnimation("normal", false);

            // The origin sits at the rounded centre of one frame, so Position marks the sword's
            // centre.
            Origin = new Vector2((float)Math.Round(animation.spriteSheet.Width / 10 * 0.5f), (float)Math.Round(animation.spriteSheet.Height * 0.5f));
            spriteLayer = 1;
            name = "dedSword";
        }

        public override void CalculateCollisionBounds()
        {
            // Same 10x36 box as DedSword, centred on X.
            collisionBounds = new Rectangle((int)Position.X - 5, (int)Position.Y - 16, 10, 36);
        }

        public void SetPosition(Vector2 position)
        {
            this.Position = position;
        }

        public Rectangle objBounds
        {
            get { return collisionBounds; }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);

            // In debug mode the collision box is outlined.
            if (HeroGame.DrawDebug)
                ExtensionMethods.DrawRectangle(spriteBatch, collisionBounds, Color.Aquamarine);
        }

        
    }
}
