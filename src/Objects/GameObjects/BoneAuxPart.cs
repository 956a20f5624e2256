/*
 * A helper hitbox attached to a Bone, acting either as a semi-solid platform or as a spike that
 * hurts any Hero touching it. Its area is an offset rectangle that the owning Bone keeps aligned
 * by setting Position on every update.
 */
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects {
    class BoneAuxPart : Object2D {
        Rectangle area;
        bool spike;

        public BoneAuxPart(bool spike, Rectangle area) {
            if (!spike) isSemiSolid = true;
            else this.spike = true;
            this.area = area;
        }

        public override void CalculateCollisionBounds() {
            // The offset is added to Position and raised a further 16 pixels. Position (200, 300)
            // with area (-64, 15, 48, 16) gives (136, 299, 48, 16).
            collisionBounds = new Rectangle(Position.intX() + area.X, Position.intY() + area.Y - 16, area.Width, area.Height).NormalizeRectangle();
        }

        public override void OnCollide(Object2D otherObject) {
            if (spike && otherObject is Hero) {
                (otherObject as Hero).Hurt(2, collisionBounds);
            }
            base.OnCollide(otherObject);
        }

        public override void Draw(SpriteBatch spriteBatch) {
            base.Draw(spriteBatch);
        }
    }
}
