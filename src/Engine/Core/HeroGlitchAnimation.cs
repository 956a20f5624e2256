/*
 * A looping glitch sprite that stands in for the hero. It takes his sprite layer and copies his
 * position on every update, so it stays exactly on him while he is hidden. The cutscene adds it,
 * then sets kill when the transformation begins.
 */
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Core;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core
{
    class HeroGlitchAnimation : AnimatedObject
    {
        Object2D _followObject;

        public HeroGlitchAnimation(Hero followObject) : base(Loader.LoadTexture("Hero/glitch-heroi-Sheet", Loader.ContentGroup.LEVEL))
        {
            int height = animation.spriteSheet.Height;
            // The sheet is a single row of six frames.
            int width = animation.spriteSheet.Width/6;
            this.spriteLayer = followObject.spriteLayer;
            Position = followObject.Position;
            _followObject = followObject;
            
            animation.AddAnimationC("glitch", width, height, 5, 6, Animation.LoopType.InfiniteLoop);
            animation.SetAnimation("glitch", false);
        }

        public override void Update(GameTime gameTime)
        {
            // Copies the position outright instead of easing, unlike the bubble, so the sprite
            // never lags behind the hero.
            Position = _followObject.Position;
            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds() { }
    }
}
