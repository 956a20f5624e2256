/*
 * A glass shard that flies off with a random velocity (negative Y) and a random spin, bounces off
 * solid or semi-solid tiles, and then fades out. The size argument picks its texture. The first
 * tile collision sets ded, and from then on alpha drops each update until the shard marks itself
 * for removal.
 */
namespace MelneTia.Objects
{
    using MelneTia.Engine.Tilemap;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    internal class GlassPart : DynamicObject
    {
        /// <summary>
        /// Set on the first tile collision and never cleared; it starts the fade-out in Update.
        /// </summary>
        private bool ded;
        private float rotationVelocity;

        public GlassPart(int size, Vector2 position)
            : base(null)
        {
            this.texture = Loader.LoadTexture("Particles/vidroquebrado" + size, Loader.ContentGroup.LEVEL);
            this.CalculateSource();
            this.Position = position;
            // X falls in -1.3..1.3 and Y in -3.5..-1, so shards spread sideways and always start
            // with negative Y velocity.
            this.Velocity = new Vector2(RNG.NextFloat(-1.3f, 1.3f), RNG.NextFloat(-3.5f, -1f));
            position += 2f * this.Velocity;
            this.rotationVelocity = RNG.NextFloat(-15f, 15f);
            this.setOrigin(0.5f, 0.5f);
            this.collidesWithSolid = true;
            this.lowPriority = false;
        }

        public override void CalculateCollisionBounds()
        {
            // Centres the box on Position, matching the 0.5, 0.5 origin set in the constructor,
            // and gives it the texture's full size.
            this.collisionBounds = new Rectangle(ExtensionMethods.intX(this.Position) - (this.texture.Width / 2), ExtensionMethods.intY(this.Position) - (this.texture.Height / 2), this.texture.Width, this.texture.Height);
        }

        public override void Update(GameTime gameTime)
        {
            this.Velocity.Y -= Physics.gravity.Y / 2f;
            this.Rotation += this.rotationVelocity;
            if (this.ded)
            {
                // At 0.025 per update, a fully opaque shard takes 40 updates to reach zero and be
                // marked for removal.
                this.alpha -= 0.025f;
                if (this.alpha <= 0f)
                {
                    this.kill = true;
                }
            }
            base.Update(gameTime);
        }

        public override void OnCollide(Tile tile)
        {
            base.OnCollide(tile);
            this.ded = true;
            if (tile.solid || tile.semiSolid)
            {
                this.Velocity.X *= RNG.NextFloat(-0.6f, 0.8f);
                this.Velocity.Y *= RNG.NextFloat(-0.5f, -0.7f);
                this.rotationVelocity *= RNG.NextFloat(-1.1f, 1.1f);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(this.collisionBounds, Color.Aquamarine);
            }
        }
    }
}
