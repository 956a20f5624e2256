/*
 * Places a static decoration that takes no part in collision, and its Update only calls the base.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects
{
    internal class MatoComCarta : Object2D
    {
        public MatoComCarta() : base(Loader.LoadTexture("Levels/9/matoComCarta", Loader.ContentGroup.LEVEL))
        {
            ignoresCollision = true;
            isSemiSolid = false;
            isSolid = false;

        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
