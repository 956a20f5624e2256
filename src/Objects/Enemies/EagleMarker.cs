/*
 * Invisible hitbox whose area the owning Eagle assigns each frame. When it touches a solid tile or
 * a solid object, it asks the eagle to drop the hero it carries.
 */
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Tilemap;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Enemies
{
    class EagleMarker : CustomMarker
    {
        Eagle eagle;

        /// <summary>
        /// Starts with an empty area, so it covers nothing until the eagle sets one.
        /// </summary>
        public EagleMarker(Eagle eagle) : base(Microsoft.Xna.Framework.Rectangle.Empty)
        {
            this.eagle = eagle;
            collidesWithSolid = true;
        }

        public override void OnCollide(Tile tile)
        {
            if (tile.solid)
                eagle.HeroHitStuff();
            base.OnCollide(tile);
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject.isSolid)
                eagle.HeroHitStuff();
            base.OnCollide(otherObject);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {

        }
    }
}
