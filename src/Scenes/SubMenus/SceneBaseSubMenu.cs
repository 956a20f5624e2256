/*
 * Base for menu subscenes: each creates a screen-sized render target in its constructor, draws
 * into it and exposes it through GetTexture. Start unlocks controls, and Terminate disposes the
 * target.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Scenes.SubMenus
{
    class SceneBaseSubMenu
    {
        protected RenderTarget2D rt;

        /// <summary>
        /// While true, MainMenu's Update skips all input handling.
        /// </summary>
        public bool lockControls;

        public SceneBaseSubMenu() {
            rt = new RenderTarget2D(HeroGame.Self.GraphicsDevice, HeroGame.SCREENSIZE.X, HeroGame.SCREENSIZE.Y);
        }

        public virtual void Start(params int[] parameters ) {
            lockControls = false;
        }

        public virtual void Update(GameTime gameTime) { }

        public virtual Texture2D GetTexture()
        {
            return rt;
        }

        public virtual void Draw(SpriteBatch spriteBatch) { }

        public virtual void Terminate()
        {
            rt.Dispose();
        }
    }
}
