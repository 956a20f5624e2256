/*
 * Winter orb that fades in, circles four fixed waypoints and fires ice pikes at the hero, together
 * with the CustomIcepike projectile it shoots. Update runs in phases: first alpha fades to 1, then
 * the orb moves 2 units per frame toward waypoints[0], rotating the list on each arrival. After
 * more than six arrivals it either dies or is left with one centre waypoint. There it grows a
 * PushableIceBox and dies once the box reaches full scale. CustomIcepike waits out a fade-in delay
 * and then a collision delay, and it treats a shield hit like a hero hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Projectiles;
using OldSpriterImplementation.Monogame;
using Penumbra;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core.Particles;

namespace MelneTia.Objects
{

	class WinterOrb : Object2D, ILightSource
	{
		readonly ShadedAnimator animation;
		bool destroyOnFinish;
		readonly List<Vector2> waypoints = new List<Vector2>();
		public PushableIceBox IceBoxInstance;
		public int counter;
		public int iceBlockCounter;
		public int rotationTimes;
		private bool spawningIce;
		PointLight light = new PointLight();
		/// <summary>
		/// Channel of the wind sound, set only in Start and stopped in OnDestroy, so Start must run
		/// before the orb is destroyed.
		/// </summary>
		FMOD.Channel wind;

		public WinterOrb() : base(null)
		{
			animation = new ShadedAnimator("Content/Enemies/bossDragon/winter_orb.scml", "Enemies/bossDragon");
			animation.Play("ice ball");
			isSolid = false;
			collidesWithSolid = false;
			animation.Alpha = 0;

			SoundManager.CreateSound("wind_crystal", "Content/Enemies/bossDragon/Dragao Blue Crystal nuvens.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("freeze_crystal", "Content/Enemies/bossDragon/Dragao Blue Crystal nuvem congelando.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
		}

		/// <summary>
		/// counterOffset staggers the first shot and waypointOffset chooses the starting corner.
		/// Because the orb starts on waypoints[0], its first moving frame already counts as an
		/// arrival.
		/// </summary>
		public void Start(int counterOffset, int waypointOffset, bool destroyOnFinish)
		{
			counter = counterOffset;

			waypoints.Clear();
			waypoints.Add(new Vector2(208, 1256));
			waypoints.Add(new Vector2(208, 1316));
			waypoints.Add(new Vector2(736, 1316));
			waypoints.Add(new Vector2(736, 1256));
			waypoints.Rotate(waypointOffset);

			Position = waypoints[0];
			this.destroyOnFinish = destroyOnFinish;
			animation.Play("ice ball");
			animation.Alpha = 0;
			iceBlockCounter = 0;
			rotationTimes = 0;
			spawningIce = false;
			wind = SoundManager.PlaySceneSoundFX("wind_crystal", false);
			wind.setVolume(0.33f);

			kill = false;
		}

		public override void OnDestroy()
		{
			wind.stop();
			base.OnDestroy();
		}

		public Penumbra.Light GetLight()
		{
			light.Color = new Color(128, 160, 255);
			light.Intensity = 1.0f;
			light.SetScale = 256f;
			light.Enabled = true;
			light.Position = Position;
			light.ShadowType = Scenes.Sandbox.Self.shadowtype;
			return light;
		}

		public void UpdateLight()
		{
			light.Position = Position;
		}

		public override void Update(GameTime gameTime)
		{
			// Nothing else runs until fade-in completes: alpha climbs 0.025 per frame, so from 0
			// it takes 40 frames.
			if (animation.Alpha < 1)
			{
				animation.Alpha = animation.Alpha.StepTowards(1f, 0.025f);
				return;
			}

			if (spawningIce)
			{
				// Scale grows 0.01 per frame, about 100 frames from 0 to 1. Then gravity is turned
				// on and the orb removes itself.
				IceBoxInstance.ScaleX = IceBoxInstance.ScaleY = IceBoxInstance.ScaleX.StepTowards(1f, 0.01f);
				if (IceBoxInstance.ScaleX >= 1)
				{
					IceBoxInstance.ApplyGravity = true;
					kill = true;
				}
				return;
			}

			Position = Position.StepTowards(waypoints[0], 2f);
			if (Vector2.Distance(Position, waypoints[0]) <= 1)
			{
				// Only the single centre waypoint left by the non-destroying branch reaches this,
				// so the ice box is spawned once and spawningIce stops movement afterwards.
				if(waypoints.Count == 1 && !spawningIce)
				{
					IceBoxInstance = new PushableIceBox(true, Position);
					IceBoxInstance.texture = Loader.LoadTexture("Enemies/bossDragon/icebox", Loader.ContentGroup.LEVEL);
					IceBoxInstance.ScaleX = 0;
					IceBoxInstance.ScaleY = 0;
					IceBoxInstance.CalculateSource();
					IceBoxInstance.setOrigin(0.5f, 0.5f);
					IceBoxInstance.noRespawn = true;
					IceBoxInstance.isHookable = false;
					IceBoxInstance.ApplyGravity = false;
					Scenes.Sandbox.Self.AddObject(IceBoxInstance);

					SoundManager.PlaySceneSoundFX("freeze_crystal", false).setVolume(0.6f);
					spawningIce = true;
				}
				waypoints.Rotate(1);
				rotationTimes++;
				// Counting the arrival on the starting point, this passes on the seventh arrival.
				if(rotationTimes > 6)
				{
					if (destroyOnFinish)
					{
						kill = true;
					}
					else
					{
						waypoints.Clear();
						waypoints.Add(new Vector2(472, 1256));
                    }
				}
			}

			counter++;
			// Every 84 frames a pike aims at the hero at speed 5, with a random rotation between
			// -5 and 5 passed to ExtensionMethods.Rotate.
			if (counter >= 84)
			{
				counter = 0;
				Vector2 dir = Scenes.Sandbox.Self.hero.Position - Position;
				dir.Normalize();
				dir *= 5; // speed
				dir = ExtensionMethods.Rotate(dir, RNG.NextFloat(-5, 5));
                var c = new CustomIcepike(dir);
				c.Position = Position;
				c.delay = 10;
				Scenes.Sandbox.Self.AddObject(c);
            }

			UpdateLight();
			base.Update(gameTime);
		}

		public override void CalculateCollisionBounds()
		{
			animation.CharLocation = Position;
			collisionBounds = new Rectangle(Position.intX(), Position.intY(), 24, 24).CenterOnTopLeft();
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			animation.CharLocation = Position;
			animation.Draw(16.66f, spriteBatch);
		}
    }

    // igual a do Icepike, mas pode hitar o NPC
    class CustomIcepike : Projectile
    {
        /// <summary>
        /// Frames before the pike moves; the orb sets it to 10. alpha rises 0.1 per frame while
        /// delay is 20 or less, so from 10 it reaches 1.
        /// </summary>
        public int delay;
        /// <summary>
        /// Frames of movement after the delay during which collision bounds are not recalculated;
        /// when it reaches 0 the pike moves to layer 3.
        /// </summary>
        public int collideDelay = 5;
        public CustomIcepike(Vector2 velocity) :
            base(velocity, 2, Loader.LoadTexture("Enemies/bossYeti/icepike", Loader.ContentGroup.LEVEL), new Point(22, 6))
        {
            ignoredTypes.Add(typeof(Enemy));
            ignoredTypes.Add(typeof(WinterOrb));
            ScaleX = 1.5f;
            spriteLayer = 1;
            alpha = 0;
            // Turns the sprite to face the direction of travel.
            _rotation = (float)Math.Atan2(velocity.Y, velocity.X);
			SoundManager.CreateSound("Gelo quebrando", "Content/Sound/Level 6/Gelo quebrando.ogg", (FMOD.MODE.LOOP_OFF | FMOD.MODE._2D));
		}
        public override void Update(GameTime gameTime)
        {
            if (delay > 0)
            {
                if (delay <= 20)
                {
                    alpha += 0.1f;
                }
                delay--;
                // The frame on which the delay ends only bursts ice particles; movement starts on
                // the next update.
                if (delay == 0)
                {
                    SpawnIceParticles();
                    return;
                }
            }
            else
            {
                if (collideDelay > 0)
                {
                    collideDelay--;
                    if (collideDelay == 0)
                    {
                        Scenes.Sandbox.Self.MoveObjectToLayer(this, 3);
                    }
                }
                base.Update(gameTime);
            }
        }
        /// <summary>
        /// A shield hit is handled exactly like a body hit.
        /// </summary>
        public override void OnCollideShield(Hero hero)
        {
            OnCollideHero(hero);
        }
        private void SpawnIceParticles()
        {
            // Builds a local box from offset, Position and size, since collision bounds are not
            // recalculated during collideDelay.
            Rectangle collisionBounds = new Rectangle((int)(offset.X + Position.X - size.X / 2), (int)(offset.Y + Position.Y - size.Y / 2), size.X, size.Y);
            for (int i = 0; i < 16; i++)
            {
                Particle p = new Particle(Loader.LoadTexture("Particles/iceshard" + RNG.NextInt(1, 4), Loader.ContentGroup.LEVEL), RNG.NextVector2(collisionBounds));
                p.velocity = RNG.NextVector2(-3, 3, -4, 1);
                p.acceleration.Y = 0.2f;
                p.alphaDecay = 0.05f;
                p.rotation = RNG.NextFloat(-0.2f, 0.2f);

                Scenes.Sandbox.Self.particleLayers[3].AddSimpleParticle(p);
            }
        }
        public override void CalculateCollisionBounds()
        {
            if (collideDelay > 0)
            {
                return;
            }
            base.CalculateCollisionBounds();
        }

        public override void Detonate()
        {
            SpawnIceParticles();
			SoundManager.PlaySceneSoundFX("Gelo quebrando", false).setVolume(0.6f);
			base.Detonate();
        }

        public override void OnCollideHero(Hero hero)
        {
            // Skips inactive pikes and any set to ignore the hero. Otherwise it deals 2 damage and
            // detonates, whatever Hurt returns.
            if (!this.active || ignoredTypes.Contains(typeof(Hero)))
                return;

            bool flag = hero.Hurt(2, collisionBounds);
            Detonate();
        }
    }
}
