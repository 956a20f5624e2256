/*
 * A glob sprite chosen by size is launched upward at a random sideways speed and falls. Striking
 * any tile, a solid object other than a Slime, or a water area marks it dead. A dead glob stops
 * moving sideways and fades out until it is flagged for removal.
 */
using MelneTia.Engine;
using MelneTia.Engine.Tilemap;
using MelneTia.Objects.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace MelneTia.Objects.Enemies
{
	internal class Glob : DynamicObject
	{
		private bool ded;
		public Glob(int size, Vector2 position) : base(null)
		{
			this.texture = Loader.LoadTexture("Enemies/glob" + size, Loader.ContentGroup.LEVEL);
			this.CalculateSource();
			this.Position = position;
			this.Velocity = new Vector2(RNG.NextFloat(-1.75f, 1.75f), RNG.NextFloat(-3f, -1f));
			// Moves the start point two velocity steps along its path, so a velocity of (1, -2)
			// starts it 2 pixels right of and 4 pixels above the given position.
			this.Position += 2f * this.Velocity;
			this.collidesWithSolid = true;
			this.lowPriority = false;
		}
		public override void CalculateCollisionBounds()
		{
			// The box is the full texture size, centred on Position.
			this.collisionBounds = new Rectangle(this.Position.intX() - this.texture.Width / 2, this.Position.intY() - this.texture.Height / 2, this.texture.Width, this.texture.Height);
		}
		public override void Update(GameTime gameTime)
		{
			// Half of Physics.gravity.Y is subtracted every frame, dead or not, before the base
			// update runs.
			this.Velocity.Y = this.Velocity.Y - Physics.gravity.Y / 2f;
			if (this.ded)
			{
				this.Velocity.X = 0f;
				// Starting from an alpha of 1, this takes 40 updates to reach zero.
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
		}
		public override void OnCollide(Object2D otherObject)
		{
			// Slimes are solid but are skipped, so a glob passes through them.
			if (otherObject.isSolid && !(otherObject is Slime))
			{
				this.ded = true;
			}
			if (otherObject is WaterArea)
			{
				this.ded = true;
			}
			base.OnCollide(otherObject);
		}
		public override void Draw(SpriteBatch spriteBatch)
		{
			base.Draw(spriteBatch);
		}
	}
}
