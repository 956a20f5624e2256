/*
 * A sword thrown up and back from the hero that spins in flight and sticks where it lands. While
 * flying it rotates by -90 every five frames. The first tile contact from below while falling
 * swaps in the embedded texture, stops motion and gravity, and turns off solid collision so it
 * stays put. Object collisions and the ground-hit hook are left empty, so only tile contact
 * changes its state.
 */
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;

namespace MelneTia.Objects.GameObjects
{
    internal class DedSword : DynamicObject
    {
        private Texture2D textureCravada;

        private bool cravada;

        private int counterSpinSword;
        public DedSword(Hero hero) : base(SkinManager.GetCurrentSkin().EspadaGirando)
        {
            isSolid = false;
            collidesWithSolid = true;
            ApplyGravity = true;

            ScaleX = ScaleY = 1;
            Position = hero.Position;
            gravityMultiplier = 0.35f;

            textureCravada = SkinManager.GetCurrentSkin().EspadaEncravada1;

            Velocity = new Vector2(-1, -3.3f);
            setOrigin(0.5f, 0.5f);
            spriteLayer = 1;
            this.name = "dedSword";
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (!cravada)
            {
                counterSpinSword++;
                // The counter reaches 5 before it resets, so the sword turns once every 5 frames.
                if (counterSpinSword > 4)
                {
                    counterSpinSword = 0;
                    Rotation -= 90;
                }
            }
            else
            {
                counterSpinSword++;
                // Four frames after sticking, the sword drops 2 px, once.
                if (counterSpinSword == 4)
                {
                    Position.Y += 2;
                }
            }

            // Sideways speed eases 1.5% toward 0 each frame.
            Velocity.X = MathHelper.Lerp(Velocity.X, 0, 0.015f);
        }

        public override void OnCollide(Object2D otherObject)
        {

        }

        public override void OnHitGround()
        {
        }

        public override void CalculateCollisionBounds()
        {
            // A 10x36 box centred on X, reaching 16 px above Position and 20 px below it.
            collisionBounds = new Rectangle((int)Position.X - 5, (int)Position.Y - 16, 10, 36);
        }

        public override void OnCollide(MelneTia.Engine.Tilemap.Tile tile)
        {
            if (collided[Facing.DOWN] && Velocity.Y > 0)
            {
                Velocity = Vector2.Zero;
                ApplyGravity = false;
                cravada = true;
                Rotation = 0;
                texture = textureCravada;
                sourceRectangle = new Rectangle(0, 0, texture.Width, texture.Height);
                Origin = new Vector2(texture.Width / 2, texture.Height / 2);
                // Shifts the sword 4 px right and 4 px down to seat the embedded sprite.
                Position.Y += 4;
                Position.X += 4;
                counterSpinSword = 0;
                collidesWithSolid = false;
                base.CalculateCollisionBounds();
            }

            base.OnCollide(tile);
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

            if (HeroGame.DrawDebug)
                ExtensionMethods.DrawRectangle(spriteBatch, collisionBounds, Color.Aquamarine);

        }
    }
}
