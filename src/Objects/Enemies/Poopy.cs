/*
 * A projectile thrown by Monkey that falls by adding gravity to its velocity each update before
 * the base movement, and passes through enemies.
 */
using MelneTia.Core;
using MelneTia.Objects.Projectiles;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.Enemies
{
	internal class Poopy : Projectile
	{
		public Poopy(Vector2 velocity) : base(velocity, 1, Loader.LoadTexture("Enemies/poopy", Loader.ContentGroup.LEVEL), new Point(3, 3))
		{
			ignoredTypes.Add(typeof(Enemy));
		}

		public override void Update(GameTime gameTime)
		{
			velocity.Y += Physics.gravity.Y;
			base.Update(gameTime);
		}

		public override void OnCollideShield(Hero hero)
		{
			base.OnCollideShield(hero);
		}
	}
}
