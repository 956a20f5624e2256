/*
 * Runs a light-emitting particle that wanders inside the camera view, fades in and out, and
 * respawns at a new random spot in view. StartFireFly sets a fresh position, heading, lifespan,
 * speed and zero alpha, and Update then runs the whole cycle each frame. Each frame Update steers,
 * wobbles the drawn position, measures how much the tile layers cover it, leaves a trail of small
 * particles, and copies alpha and coverage into the shared PointLight. GetLight sets every light
 * property, while UpdateLight refreshes only color, intensity and position.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace MelneTia.Objects
{
	class Firefly : Particle, ILightSource
	{
		public Firefly(Vector2 pos) : base(Loader.LoadTexture("Particles/vagalume", Loader.ContentGroup.LEVEL), pos)
		{
			StartFireFly();




		}

		private void StartFireFly()
		{
			Microsoft.Xna.Framework.Rectangle cameraBounds = Sandbox.Self.camera.GetCameraBounds();
			position = new Vector2(RNG.NextInt(cameraBounds.X, cameraBounds.X + cameraBounds.Width), RNG.NextInt(cameraBounds.Y, cameraBounds.Y + cameraBounds.Height));
			ChangeDirection();
			// Lifespan counts down one per Update; once it reaches zero the fade-out begins.
			lifespan = RNG.NextInt(240, 600);
			moveSpeed = RNG.NextFloat(0.5f, 1f);
			sinCounter = 0;
			alpha = 0;
		}

		private void ChangeDirection()
		{
			// Both components are drawn from [-100, 100] and normalized into a unit heading, which
			// is kept for 60 to 180 updates.
			desiredDirection = new Vector2(RNG.NextFloat(-100, 100), RNG.NextFloat(-100, 100));
			desiredDirection.Normalize();
			directionCounter = RNG.NextInt(60, 180);
		}

		public override void Update()
		{

			lifespan--;

			// At 0.02 per frame a full fade from 0 to 1 takes 50 frames, and the fade-out after
			// lifespan runs out takes the same.
			if (alpha < 1 && lifespan > 0)
			{
				alpha += 0.02f;
			}

			if (lifespan <= 0)
			{
				alpha -= 0.02f;
				if (alpha < 0)
				{
					// Alpha below zero means the fade-out has finished, so the whole cycle
					// restarts at a new place.
					StartFireFly();
				}
			}



			obstruction = 1;



			// Moving 10% toward the target each frame turns the firefly smoothly instead of
			// snapping to the new heading.
			directionVector = Vector2.Lerp(directionVector, desiredDirection, 0.1f);
			sinCounter += 0.1f;

			directionCounter--;
			if (directionCounter < 0)
			{
				ChangeDirection();

			}

			position += directionVector * moveSpeed;

			// The offset is perpendicular to the heading, along (-dir.Y, dir.X) scaled by sin, so
			// the sprite weaves sideways while position moves straight. At moveSpeed 1 the swing
			// is up to 6 px.
			drawOffset.X = (float)-(Math.Sin(sinCounter) * directionVector.Y * moveSpeed * 6);
			drawOffset.Y = (float)(Math.Sin(sinCounter) * directionVector.X * moveSpeed * 6);

			drawPosition = new Vector2((int)(position.X + drawOffset.X), (int)(position.Y + drawOffset.Y));

			// Tile indices assume 16 px cells. For example, drawPosition (40, 70) reads tile (2,
			// 4).
			int x = drawPosition.intX() / 16;
			int y = drawPosition.intY() / 16;
			// The check covers layers 0 to 3. Each visible tile multiplies obstruction by the
			// uncovered share of a 16x16 cell, so a 16x8 tile gives (256-128)/256 = 0.5. Outside
			// the map obstruction becomes 0.
			for (int i = 0; i < 4; i++)
			{
				if (x < 0 || y < 0 || x >= Sandbox.Self.tilemap.width || y >= Sandbox.Self.tilemap.height) {
					obstruction = 0;
					break;
				}
				else
				{
					Engine.Tilemap.Tile tile = Sandbox.Self.tilemap.layerList[i].tiles[x, y];
					if(tile == null || !tile.visible)
					{
						obstruction *= 1.0f;
					}
					else
					{
						obstruction *= (256 - (tile.bounds.Width * tile.bounds.Height)) / 256f;
					}
				}

			}

			// Easing intensity 10% per frame toward the new coverage keeps the light from
			// flickering as the firefly crosses tile edges.
			intensityMultiplier = MathHelper.Lerp(intensityMultiplier, obstruction, 0.1f);

			if (!Sandbox.Self.camera.GetCameraBounds().Contains(new Point(position.intX(), position.intY())))
			{
				StartFireFly();
			}

			// A yellow trail particle is spawned only on every tenth counter value and only when
			// coverage is not total.
			if (directionCounter % 10 == 0 && obstruction > 0)
			{
				AnimatedParticle amarelinho = new AnimatedParticle(Loader.LoadTexture("Particles/yellow_particle", Loader.ContentGroup.LEVEL), drawPosition + new Vector2(2, 2), 2, 8, Animation.LoopType.FixedLastFrame)
				{
					alpha = 1,
					alphaDecay = 0.01f,
					scaleVariation = -0.01f
				};
				Sandbox.Self.particleLayers[0].AddSimpleParticle(amarelinho);

			}

			UpdateLight();
		}

		public override bool IsKill()
		{
			return kill;
		}

		private void OnDestroy()
		{
			Microsoft.Xna.Framework.Rectangle cameraBounds = Sandbox.Self.camera.GetCameraBounds();

			Vector2 pos = new Vector2(RNG.NextInt(cameraBounds.X, cameraBounds.X + cameraBounds.Width), RNG.NextInt(cameraBounds.Y, cameraBounds.Y + cameraBounds.Height));
			
			Sandbox.Self.particleLayers[0].AddIuminatedParticle(new Firefly(pos) { alpha = 0 });
		}
		Vector2 directionVector;
		Vector2 desiredDirection;
		int directionCounter;
		float sinCounter;
		float moveSpeed;
		Vector2 drawOffset;
		Vector2 drawPosition;
		float obstruction;
		float intensityMultiplier;
		int lifespan;
		bool kill;

		private Penumbra.PointLight light = new Penumbra.PointLight();

		public Penumbra.Light GetLight()
		{
			light.Color = new Color(243, 232, 62) * alpha;
			light.Intensity = 0.55f * intensityMultiplier;
			light.SetScale = 48;
			light.Enabled = true;
			light.Position = new Vector2(drawPosition.X + 1, drawPosition.Y - 1);
			light.ShadowType = Sandbox.Self.shadowtype;

			return light;
		}

		public void UpdateLight()
		{
			if (!Sandbox.Self.EnableLighting)
			{
				return;
			}

			light.Color = new Color(243, 232, 62) * alpha;
			light.Intensity = 0.55f * intensityMultiplier;
			light.Position = new Vector2(drawPosition.X + 1, drawPosition.Y - 1);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			spriteBatch.Draw(texture, drawPosition, color * alpha);
		}

	}
}
