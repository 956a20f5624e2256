/*
 * A wall that blocks the level until a MinecartHero collides with it. That hit hurts the hero by
 * 3, sets a target switch and launches seven prebuilt pieces into the scene. Afterwards the wall
 * stops drawing and ignores collisions. It removes itself once every piece has faded out and set
 * its kill flag.
 */
using System.Collections.Generic;
using System.Linq;
using MelneTia.Engine.Tilemap;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
	internal class BigMinecartBlockage : InvisibleWall
	{
		/// <summary>
		/// A debris piece that falls under gravity without hitting solids, spins at a fixed rate
		/// and fades after its lifetime runs out.
		/// </summary>
		private class BrokenMinecartBlockagePart : DynamicObject
		{
			private int _lifetime;
			protected float _rotationVelocity;

			public BrokenMinecartBlockagePart(Texture2D texture) : base(texture)
			{
				ignoresCollision = false;
				collidesWithSolid = false;
				ApplyGravity = true;
				spriteLayer = 4;
				_lifetime = 130;
			}

			public virtual void Crash(float minecartVelocity)
			{
				// The X speed is between 1.6 and 3.2 and the Y speed between -8.5 and -5, so a
				// plain piece flies up and to the positive X side. The spin is up to 7.5 either
				// way per update.
				Velocity = new Vector2(RNG.NextFloat(0.4f, 0.8f) * 4, RNG.NextFloat(-8.5f, -5f));
				_rotationVelocity = (RNG.NextFloat() - 0.5f) * 15f;
			}

			public override void Update(GameTime gameTime)
			{
				Rotation += _rotationVelocity;

				// The post-decrement lets about 130 updates pass before fading starts. Alpha then
				// drops by 0.05 per update until it reaches zero and the piece is killed.
				if(_lifetime-- <= 0)
				{
					alpha = alpha.StepTowards(0f,0.05f);

					if(alpha <= 0f)
					{
						kill = true;
					}
				}
				base.Update(gameTime);
			}
		}

		/// <summary>
		/// A heavier debris piece that collides with solid tiles, falls at half gravity and
		/// bounces.
		/// </summary>
		private class DynamicBrokenMinecartBlockagePart : BrokenMinecartBlockagePart
		{
			public DynamicBrokenMinecartBlockagePart(Texture2D texture) : base(texture)
			{
				ignoresCollision = false;
				collidesWithSolid = true;
				gravityMultiplier = 0.5f;
			}

			public override void Crash(float minecartVelocity)
			{
				// The X speed is between 4 and 8, about twice the plain pieces' speed. The spin is
				// up to 5 either way.
				Velocity = new Vector2(RNG.NextFloat(0.5f, 1f) * 8, RNG.NextFloat(-5.5f,-5.5f) / 2f);
				_rotationVelocity = (RNG.NextFloat() - 0.5f) * 10f;
			}

			public override void OnCollide(Tile tile)
			{
				base.OnCollide(tile);
				// Hitting a wall sideways reverses the horizontal speed and keeps 60% of it.
				if ((tile.solid || tile.semiSolid) && (collided[Facing.RIGHT] || collided[Facing.LEFT]))
				{
					Velocity.X *= -0.6f;
				}
				// Hitting the floor scales the horizontal speed by 0.4 to 1.1 and flips it 20% of
				// the time. The vertical speed is reversed with a factor of 0.7 to 1.1, which
				// gives a loose bounce, and the spin is reversed 30% of the time.
				if((tile.solid || tile.semiSolid) && collided[Facing.DOWN])
				{
					Velocity.X *= RNG.NextFloat(0.4f, 1.1f);
					if (RNG.NextFloat() < 0.2f)
					{
						Velocity.X *= -1;
					}
					Velocity.Y *= RNG.NextFloat(-0.7f,-1.1f);
					if(RNG.NextFloat() < 0.3f)
					{
						_rotationVelocity *= RNG.NextFloat(-1.1f, -0.9f);
					}
				}
			}
		}

		private List<BrokenMinecartBlockagePart> _brokenObjects = new List<BrokenMinecartBlockagePart>();
		private Rectangle _area;
		private Texture2D _texture;
		private bool _broken;
		private Vector2 _initialPosition;
		private Switch _targetSwitch;

		public BigMinecartBlockage(Vector2 position, Rectangle area, string targetSwitch) : base(area,false,false,false)
		{
			// The drawn wall sits one pixel above the given position.
			Position = _initialPosition = position + new Vector2(0, -1);
			_area = area;
			// The collision box keeps its width but moves right by width - 1. An area at X 100
			// with width 40 collides from X 139.
			_area.X += _area.Width - 1;
			_broken = false;
			// The switch is looked up once, at construction, from the local switch manager.
			_targetSwitch = SwitchManager.local.GetSwitch(targetSwitch);

			_texture = Loader.LoadTexture("Levels/10/Objects/barreira-grande", Loader.ContentGroup.LEVEL);

			// All seven pieces are built up front at fixed offsets from the wall. They enter the
			// scene only in Shatter: the first four are bouncing pieces and the last three are
			// plain ones.
			_brokenObjects.Add(new DynamicBrokenMinecartBlockagePart(Loader.LoadTexture("Levels/10/Objects/wood7", Loader.ContentGroup.LEVEL)) { Position = position + new Vector2(25, 86)});
			_brokenObjects.Add(new DynamicBrokenMinecartBlockagePart(Loader.LoadTexture("Levels/10/Objects/wood1", Loader.ContentGroup.LEVEL)) { Position = position + new Vector2(39, 90) });
			_brokenObjects.Add(new DynamicBrokenMinecartBlockagePart(Loader.LoadTexture("Levels/10/Objects/wood2", Loader.ContentGroup.LEVEL)) { Position = position + new Vector2(33, 42) });
			_brokenObjects.Add(new DynamicBrokenMinecartBlockagePart(Loader.LoadTexture("Levels/10/Objects/wood3", Loader.ContentGroup.LEVEL)) { Position = position + new Vector2(41, 77) });
			_brokenObjects.Add(new BrokenMinecartBlockagePart(Loader.LoadTexture("Levels/10/Objects/wood4", Loader.ContentGroup.LEVEL)) { Position = position + new Vector2(33, 73) });
			_brokenObjects.Add(new BrokenMinecartBlockagePart(Loader.LoadTexture("Levels/10/Objects/wood5", Loader.ContentGroup.LEVEL)) { Position = position + new Vector2(44, 56) });
			_brokenObjects.Add(new BrokenMinecartBlockagePart(Loader.LoadTexture("Levels/10/Objects/wood6", Loader.ContentGroup.LEVEL)) { Position = position + new Vector2(25, 57) });
		}

		public override void Update(GameTime gameTime)
		{
			ignoresCollision = _broken;
			// The list always holds seven pieces, so the wall is removed only after the last piece
			// has faded.
			if (_broken && _brokenObjects.All((bp) => bp.kill))
			{
				kill = true;
			}
			base.Update(gameTime);
		}

		private void Shatter(float velocity)
		{
			int small_pieces = _brokenObjects.Count;
			// The switch is set before the pieces are added, at the moment of the hit.
			_targetSwitch.value = true;

			for (int i = 0; i < small_pieces; i++)
			{
				BrokenMinecartBlockagePart bp = _brokenObjects[i];
				bp.Crash(velocity);
				Sandbox.Self.AddObject(bp);
			}
		}

		public override void OnCollide(Object2D otherObject)
		{
			base.OnCollide(otherObject);

			// The _broken flag limits this to the first minecart hit, so the hero is hurt and the
			// pieces are launched only once.
			if(!_broken && otherObject is MinecartHero)
			{
				_broken = true;
				(otherObject as MinecartHero).HurtHero(3);
				Shatter((otherObject as MinecartHero).Velocity.X);
			}
		}

		public override void CalculateCollisionBounds()
		{
			// The shifted area from the constructor is used as the bounds instead of a box around
			// Position.
			this.collisionBounds = this._area;
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			if (!_broken)
			{
				spriteBatch.Draw(_texture, Position, Color.White);
			}
		}
	}
}
