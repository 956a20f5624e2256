/*
 * Bouncing poison blob whose animation timeline decides when it jumps. While it is airborne, time
 * is held at 750. Horizontal speed stops between 800 and 1000 or on the ground, and reaching 1000
 * launches it upward and scatters Glob objects. The hurt rectangle read from the animation each
 * frame is used for hero damage, Glob spawn points and the light position. In Fase62 mode bounces
 * are counted and the blob turns into a Slime instead of bouncing again. Start resets motion and
 * bounce state so an instance can be launched again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using OldSpriterImplementation.Monogame;
using MelneTia.Objects.Enemies;
using Penumbra;

namespace MelneTia.Objects
{
    class PoisonGlob : DynamicObject, MelneTia.Engine.Core.Objects.ILightSource
    {

        readonly ShadedAnimator animation;
		PointLight light = new PointLight();
		bool bounced = false;
		int bounceTimes = 0;
		/// <summary>
		/// Horizontal speed to restore after pauses; VerifyHitWall flips the sign of this value,
		/// not Velocity directly.
		/// </summary>
		float storedSpeedX;
		private Rectangle hurtBounds;
		private bool animationReset = true;
		private bool isFase62;

        public PoisonGlob(Vector2 velocity, bool isFase62) : base(null)
		{
			animation = new ShadedAnimator("Content/Enemies/bossDragon/blob.scml", "Enemies/bossDragon");
			animation.Play("blob_bounce_2");
			// When the bounce clip finishes, ResetBounce clears bounced so the next pass through
			// time 1000 can launch again.
			animation.AddFinishCallback("blob_bounce_2", ResetBounce);
			Velocity = velocity;
			storedSpeedX = velocity.X;
			spriteLayer = 1;
			this.isFase62 = isFase62;
		}
		public void Start(Vector2 velocity)
		{
			Velocity = velocity;
			storedSpeedX = velocity.X;
			bounceTimes = 0;
			bounced = false;
			kill = false;
		}
		private void ResetBounce()
		{
			if (isFase62)
			{
				bounceTimes++;
			}
			bounced = false;
			animationReset = true;
		}
		public override void Update(GameTime gameTime)
		{
			if (RNG.NextBool(0.1f))
			{
				Scenes.Sandbox.Self.AddObject(new Glob(3, RNG.NextVector2(hurtBounds)));
			}
			VerifyHitWall();
			// Probes 4 pixels below the bottom centre of the collision box.
			bool onGround = Scenes.Sandbox.Self.PointCastSolid(new Point(collisionBounds.Center.X, collisionBounds.Bottom + 4));
			if (animation.Time.Between(800, 1000) || onGround)
			{
				Velocity.X = 0;
			} else
			{
				Velocity.X = storedSpeedX;
			}
			// Holding time at 750 while falling keeps the clip from reaching the launch point
			// until the blob lands.
			if(!onGround && !bounced)
			{
				animation.Time = 750;
			}
			if(animation.Time >= 1000 && !bounced)
			{
				bounced = true;

				if (isFase62)
				{
					// Inside this branch the limit is 1. With bounceTimes 0 the blob jumps at -8;
					// once ResetBounce has counted that bounce, the next launch point explodes it
					// instead.
					if(bounceTimes < (isFase62 ? 1 : 3))
					{
						Velocity.Y = -8 + (bounceTimes * 1);
                    } else
					{
						Explode();
						return;
					}
				} else
				{
					Velocity.Y = -8;
				}

				SpawnBlobs();
			}
			VerifyHurtHero();
			UpdateLight();
			base.Update(gameTime);
		}
		private void VerifyHitWall()
		{
			if(Velocity.X > 0 && Scenes.Sandbox.Self.PointCast(new Point(collisionBounds.Right + 3, collisionBounds.Top)))
			{
				storedSpeedX *= -1;
			}
			if (Velocity.X < 0 && Scenes.Sandbox.Self.PointCast(new Point(collisionBounds.Left - 3, collisionBounds.Top)))
			{
				storedSpeedX *= -1;
			}
		}
		private void Explode()
		{
			kill = true;
			Slime inst = new Slime();
			inst.Position = Position;
			inst.Position.Y -= 32;
			inst.NoDrop = true;
			if (isFase62)
			{
				inst.name = name;
			}
			Scenes.Sandbox.Self.AddObject(inst);
			SpawnBlobs();
			SpawnBlobs();
		}
		public void SpawnBlobs()
		{
			Scenes.Sandbox.Self.AddObject(new Glob(2, RNG.NextVector2(hurtBounds)));
			Scenes.Sandbox.Self.AddObject(new Glob(2, RNG.NextVector2(hurtBounds)));
			Scenes.Sandbox.Self.AddObject(new Glob(3, RNG.NextVector2(hurtBounds)));
			Scenes.Sandbox.Self.AddObject(new Glob(3, RNG.NextVector2(hurtBounds)));
			Scenes.Sandbox.Self.AddObject(new Glob(4, RNG.NextVector2(hurtBounds)));
			Scenes.Sandbox.Self.AddObject(new Glob(4, RNG.NextVector2(hurtBounds)));
			Scenes.Sandbox.Self.AddObject(new Glob(4, RNG.NextVector2(hurtBounds)));
		}
		private void VerifyHurtHero()
		{
			if(animation.GetRectangle("collision_bounds") == null)
			{
				return;
			}
			// hurtBounds keeps its last value when the rectangle is missing, so spawns and the
			// light use the previous area.
			hurtBounds = (Rectangle)animation.GetRectangle("collision_bounds");
			if (hurtBounds.Intersects(Scenes.Sandbox.Self.hero.collisionBounds))
			{
				Scenes.Sandbox.Self.hero.Hurt(2, hurtBounds);
			}
		}
		public override void CalculateCollisionBounds()
		{
			animation.CharLocation = Position;
			collisionBounds = (Rectangle?)animation.GetRectangle("box_001") ?? Rectangle.Empty;
        }

		public override void Draw(SpriteBatch spriteBatch)
		{
			animation.CharLocation = Position;
			animation.Draw(16.66f, spriteBatch);
		}

		public Penumbra.Light GetLight()
		{
			light.Color = new Color(128, 255, 128);
			light.Intensity = 1.0f;
			light.SetScale = 256f;
			light.Enabled = true;
			light.Position = hurtBounds.Center.ToVector2();
			light.ShadowType = Scenes.Sandbox.Self.shadowtype;
			return light;
		}

		public void UpdateLight()
		{
			if (!Scenes.Sandbox.Self.EnableLighting)
			{
				return;
			}
			light.Position = hurtBounds.Center.ToVector2();
		}
	}
}
