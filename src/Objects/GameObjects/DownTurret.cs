using MelneTia.Objects.Enemies;
using MelneTia.Objects.Events;
using MelneTia.Objects.Projectiles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;

namespace MelneTia.Objects.GameObjects
{
	/// <summary>
	/// Represents a turret that shoots projectiles downwards
	/// </summary>
	class DownTurret : Object2D
	{
		int counter, damage, interval;

		/// <summary>
		/// Constructs a new turret object
		/// </summary>
		/// <param name="shotInterval">The time in ticks between shots</param>
		/// <param name="damage">The damage made by the projectiles</param>
		/// <param name="area">The area of the turret</param>
		public DownTurret(int shotInterval, int damage, Rectangle area) : base(null)
		{
			interval = shotInterval;
			this.damage = damage;
			collisionBounds = area;

			isSolid = false;
			collidesWithSolid = false;
			collisionBounds = area;
        }

		public override void CalculateCollisionBounds()
		{}

		/// <summary>
		/// Updates the object
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			counter++;

			if (counter == interval)
			{
				Projectile bullet = new Projectile(new Vector2(0, 4f), damage, Loader.LoadTexture("Enemies/punchArrow"), new Point(10, 8));
				bullet.ignoredTypes.Add(typeof(Enemy));
				bullet.ignoredTypes.Add(typeof(DownTurret));
				bullet.ignoredTypes.Add(typeof(EventTrigger));
				bullet.offset = new Point(0, 0);
				bullet.Rotation = -90;
				bullet.setOrigin(0.5f, 0.5f);
				bullet.Position = new Vector2(collisionBounds.Center.X, collisionBounds.Bottom);
				bullet.spriteLayer = 1;
				Sandbox.Self.AddObject(bullet);

				counter = 0;
			}

			base.Update(gameTime);
		}
	}
}
