/*
 * An invisible zone that, while a MinecartHero overlaps it, sets the cart's target vertical camera
 * offset and easing speed. The cart's Update then eases its CameraTarget toward that offset. The
 * settings stay on the cart after it leaves the zone until another zone or the death handling
 * changes them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.Events;

namespace MelneTia.Objects.GameObjects
{
    class MinecartVerticalOffset : Object2D
    {
        float _offset;
        Rectangle _area;
        float _lerpSpeed;

        public MinecartVerticalOffset(float offset, float lerpSpeed, Rectangle area) :base((Texture2D)null)
        {
            _offset = offset;           
            _area = area;
            _lerpSpeed = lerpSpeed;

            collidesWithSolid = false;
            ignoreCollisionWith.Add(typeof(MinecartVerticalOffset));
            ignoreCollisionWith.Add(typeof(MinecartPath));
            ignoreCollisionWith.Add(typeof(MinecartKillTrigger));
        }

        public override void OnCollide(Object2D otherObject)
        {
            // This is applied on every overlap; other object types have no effect.
            if(otherObject is MinecartHero)
            {
                (otherObject as MinecartHero).SetVerticalOffsetData(_offset, _lerpSpeed);
            }
        }

        public override void CalculateCollisionBounds()
        {
            // The zone is exactly the configured rectangle, whatever Position holds.
            collisionBounds = _area;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {

        }
    }
}
