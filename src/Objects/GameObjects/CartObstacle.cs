/*
 * A breakable minecart obstacle: a MinecartHero that hits it takes 3 damage, and the sprite splits
 * into 8 particle pieces (2 across, 4 down) and is hidden. CrashArea makes it visible again when
 * it resets.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using System.Collections.Generic;
using MelneTia.Engine.Utils;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Enemies;

namespace MelneTia.Objects.GameObjects
{
    class CartObstacle : Object2D
    {
        List<Rectangle> shatterTexturesSources;

        public CartObstacle(Vector2 position, Rectangle area, bool inverted):base(Loader.LoadTexture("Objects/obstacle", Loader.ContentGroup.LEVEL))
        {
            // The object is placed at the centre of the given area.
            Position = area.Center.ToVector2();
            collidesWithSolid = false;
            if (inverted)
            {
                effect = SpriteEffects.FlipHorizontally;
            }

            SoundManager.CreateSound("Carrinho batendo", "Content/Sound/Level 5/Carrinho batendo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            shatterTexturesSources = JewUtils.ShatterSource(texture, 2, 4);
        }

        public override void Update(GameTime gameTime)
        {
            if (shatterTexturesSources == null)
            {
                base.Update(gameTime);
            }
        }

        public override void CalculateCollisionBounds()
        {
            // A thin hit strip 6 wide and 46 tall, centred on Position.
            collisionBounds = new Rectangle((int)Position.X - 3, (int)Position.Y - 23, 6, 46);
        }

        public override void OnCollide(Object2D otherObject)
        {
            // A hidden (already shattered) obstacle ignores all hits.
            if (!visible)
                return;

            if (otherObject is MinecartHero)
            {
                (otherObject as MinecartHero).HurtHero(3);
                Shatter((otherObject as MinecartHero).Velocity);
            }

            base.OnCollide(otherObject);
        }

        void Shatter(Vector2 velocity)
        {
            SoundManager.PlaySceneSoundFX("Carrinho batendo").setVolume(0.6f);
            int xPiece = 2, yPiece = 4;
            for (int i = 0; i < shatterTexturesSources.Count; ++i)
            {
                var source = shatterTexturesSources[i];

                Vector2 pos;
                // Piece i sits in column i % 2 and row i / 2. For example, piece 5 goes to column
                // 1, row 2: X - 9 + width/2 and Y - 25 + 2*height/4.
                pos.X = Position.X - 9 + i % xPiece * (texture.Width / xPiece);
                pos.Y = Position.Y - 25 + (i / xPiece) * (texture.Height / yPiece);

                Particle p = new Particle(texture, pos);
                p.velocity = new Vector2(RNG.NextFloat(-1.5f, 1.5f), RNG.NextFloat(-2f, -1f));
                // Adding the cart's horizontal speed makes the pieces fly on in the direction the
                // cart was moving.
                p.velocity.X += velocity.X;
                p.acceleration = new Vector2(0.0f, 0.1f);
                p.alphaDecay = 0.025f;
                p.alpha = 1;
                p.rotation = RNG.NextFloat(-0.2f, 0.2f);
                p.origin = new Vector2(0.5f, 0.5f);
                p.ChangeSourceRect(source);
                Sandbox.Self.particleLayers[3].AddSimpleParticle(p);
            }
            visible = false;
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}
