/*
 * Wraps one Animation, loaded from a level texture, as a scene object that advances the animation
 * on each update and draws it at Position. It opts out of solid and general collision, and
 * bringelDraw chooses BralariaDraw over DrawCentered.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Enemies
{
    class AnimationObject : Object2D
    {
        public Animation anim;
        public bool bringelDraw = false;

        /// <summary>
        /// Passes null as the base texture because Draw goes only through anim.
        /// </summary>
        public AnimationObject(Vector2 position, string texturePath, int spriteLayer, float scale = 1) : base(null)
        {
            anim = new Animation(Loader.LoadTexture(texturePath, Loader.ContentGroup.LEVEL));
            this.Position = position;
            anim.Scales = scale;
            this.spriteLayer = spriteLayer;
            collidesWithSolid = false;
            ignoresCollision = true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            anim.Update();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!bringelDraw)
                anim.DrawCentered(spriteBatch, Position);
            else
                anim.BralariaDraw(spriteBatch, Position);
        }
    }
}
