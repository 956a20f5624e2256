/*
 * Runs a timed tornado set piece: once Trigger is called it fades in, draws two scrolling wrapped
 * texture layers over the camera, spawns smoke at the screen edges and swirls debris and pickups
 * inside a fixed world rectangle. Update runs the steps in order: sound volume, fade, hero lift,
 * scroll offset, smoke, layer positions, then debris. TornadoBG is a separate layer-1 object that
 * calls back into DrawBG, so the tornado sits both behind the scene and, on layer 4, in front of
 * it. The static GoHero switches the hero into a lift where the camera follows a target height
 * that rises by one pixel per frame. Turning on the shutdown switch fades everything out and kills
 * the object.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MelneTia.Scenes;
using System.Collections.Generic;
using System.Linq;
using System;
using MelneTia.Objects.GameObjects;
using FMOD;
using MelneTia.Engine.Core.Particles;
using MelneTia.Core;

namespace MelneTia.Objects.GameObjects
{
	internal class BigTornado : Object2D
	{
		/// <summary>
		/// Grows by (18, 3) on every active frame and sets how far both texture layers have
		/// scrolled.
		/// </summary>
		private Vector2 offset;
		/// <summary>
		/// Where the background layer is drawn: the camera centre plus offset, wrapped back inside
		/// the camera bounds.
		/// </summary>
		private Vector2 focusPoint = Vector2.Zero;
		/// <summary>
		/// Where the front layer is drawn: the camera centre minus offset scaled by (1.5, 1), so it
		/// scrolls the other way and faster across.
		/// </summary>
		private Vector2 focusPoint2 = Vector2.Zero;
		private Vector2 bgSize;

		private bool active;

        private Switch stageFinished;

		private Texture2D frontTexture;
		private Texture2D bgTexture;

		private TornadoBG tornadoBG;

		private Switch shutdownSwitch;

		/// <summary>
		/// Static so GoHero can set it without an instance; the constructor clears it, so each new
		/// tornado starts with the hero not lifted.
		/// </summary>
		private static bool heroIsGo;

		/// <summary>
		/// Leaf names appear several times, so leaves are picked more often than rubble.
		/// </summary>
		private string[] names = new string[] { "leaf1", "leaf2", "rubble1", "rubble2", "leaf1", "leaf2", "leaf1", "leaf2", "rubble3", "rubble4", "leaf1", "leaf2", "leaf1", "leaf2" };
		private string[] rareNames = new string[] { "pacoquitula", "knight_leg", "knight_shoulder", "bone1", "bone2", "knight_arm" };
		private List<Object2D> listSpecialDebris;
		private List<DebrisParticle> listThebries;

		private Channel ChannelVentaia;

		/// <summary>
		/// Static target height for the hero lift; debris spawns around it and is removed once it
		/// falls 220 below it.
		/// </summary>
		private static float desiredHeroYPosition;

        private Channel tornadoChannel;

		public BigTornado():base(null)
		{
			frontTexture = Loader.LoadTexture("Objects/tornado_front", Loader.ContentGroup.LEVEL);
			bgTexture = Loader.LoadTexture("Objects/tornado_bg", Loader.ContentGroup.LEVEL);
			alpha = 0f;

			listSpecialDebris = new List<Object2D>();
			listThebries = new List<DebrisParticle>();

            stageFinished = SwitchManager.local.GetSwitch("ChangeStageTrigger");

			// The background half is a separate scene object so it can be drawn on layer 1 while
			// this object draws on layer 4.
			tornadoBG = new TornadoBG(this);
			Sandbox.Self.AddObject(tornadoBG);
			bgSize = new Vector2(bgTexture.Width, bgTexture.Height);
			spriteLayer = 4;

			shutdownSwitch = SwitchManager.local.GetSwitch("shutdown_tornado");

			heroIsGo = false;

			SoundManager.CreateSound("Ventania final", "Content/Sound/Level 5/Ventania final.ogg", MODE.LOOP_NORMAL | MODE._2D);
		}

		public override void OnDestroy()
		{
			tornadoBG.kill = true;

			base.OnDestroy();
		}

		public override void Update(GameTime gameTime){

			// Nothing moves, sounds or spawns until Trigger sets active.
			if (!active)
				return;

			if (alpha > 0.1f)
				WindArea.windChannel.setVolume(0.7f);			
			// The loop volume follows the fade: alpha 0.2 gives 0.4, and from alpha 0.35 upward it
			// is held at 0.7.
			ChannelVentaia.setVolume(MathHelper.Clamp(alpha * 2f, 0, 0.7f));

			if (shutdownSwitch.value)
			{
				// Fading out at 0.01 per frame takes about 92 frames from the full 0.92; the
				// object is killed once alpha reaches 0.
				alpha = alpha.StepTowards(0, 0.01f);
				if (alpha <= 0)
					kill = true;
			}
			else if (alpha < 0.92f)
			{
				// Fading in at 0.0007 per frame takes about 1315 frames to go from 0 to 0.92.
				alpha = alpha.StepTowards(0.92f, 0.0007f);
				// The background layer is set only while fading in, so it ends about 1.2 times
				// brighter than the front.
				tornadoBG.alpha = alpha * 1.2f;
			}

			base.Update(gameTime);

			MoveHero();

			offset.X += 18;
			offset.Y += 3;

			AddParticle();
			AdjustFocusPoint();
			UpdateTheBrie();

		}

		void UpdateTheBrie()
		{
			// A fixed world area from X 1903 to 2843 and Y 192 to 3388; pickups inside it get
			// swept.
			var tornadoArea = new Rectangle(1928 - 25, 192, 940, 3196);

			listSpecialDebris.Clear();
			// The list is rebuilt from the scene every frame, so pickups that leave the area stop
			// being moved.
			listSpecialDebris = Sandbox.Self.objList.Where(c => (c is HealthDrop || c is EnergyDrop || c is Coin) && tornadoArea.Intersects(c.collisionBounds)).ToList();

			const float moveSpeed = 8;

			foreach (var z in listSpecialDebris)
			{
				z.collidesWithSolid = false;
				if (z is DynamicObject)
				{
					var d = (z as DynamicObject);

					d.gravityMultiplier = 0.3f;
					// The flag lets an object get its random starting layer only on the first
					// frame it is caught.
					if (!d.FistrTimeGambiarra)
					{
						d.FistrTimeGambiarra = true;
						Sandbox.Self.MoveObjectToLayer(z, RNG.NextInt(1, 3));
					}
				}

				z.Scale = new Vector2(0.5f, 0.5f);

				// Objects on layer 2 or higher move left and those below move right, each at 8 per
				// frame; they change layer at X 1950 and X 2800 so they seem to circle in front of
				// and behind the tornado.
				if (z.spriteLayer >= 2)
				{
					z.Position.X -= moveSpeed;

					if (z.Position.X < 1950)
					{
						Sandbox.Self.MoveObjectToLayer(z, 1);
						Sandbox.Self.MoveObjectToLayer(z, RNG.NextInt(1, 3));

						if (RNG.NextInt(1, 5) == 1 && z is DynamicObject)
						{
							(z as DynamicObject).Velocity.Y += -0.2f;
						}
						// Skipping the height check on a frame when the layer changes means a
						// pickup is not removed on that frame.
						continue;
					}
				}
				else
				{
					z.Position.X += moveSpeed;

					if (z.Position.X > 2800)
					{
						Sandbox.Self.MoveObjectToLayer(z, 2);

						if (RNG.NextInt(1, 5) == 1 && z is DynamicObject)
						{
							(z as DynamicObject).Velocity.Y += -0.2f;
						}
						continue;
					}
				}

				// Pickups that fall more than 220 below the target height are removed.
				if (z.Position.Y > desiredHeroYPosition + 220)
				{
					z.kill = true;
				}

			}

			for (int i= 0; i < listThebries.Count; i++)
			{
				var z = listThebries[i];

				// Debris particles use their own pull of 0.3 times gravity, while actualLayer
				// tracks their particle layer.
				z.velocity += Physics.gravity * 0.3f;
				if (z.actualLayer >= 3)
				{
					z.position.X -= moveSpeed;

					if (z.position.X < 1950)
					{
						// The particle's layer index is updated after the move so later moves and
						// the removal use the right layer list.
						Sandbox.Self.MoveParticleToLayer(z, z.actualLayer, 2);
						z.actualLayer = 2;

						if (RNG.NextInt(1, 5) == 1)
						{
							z.velocity.Y += -0.2f;
						}
						continue;
					}
				}
				else
				{
					z.position.X += moveSpeed;
					if (z.position.X > 2800)
					{
						Sandbox.Self.MoveParticleToLayer(z, z.actualLayer, 3);
						z.actualLayer = 3;

						if (RNG.NextInt(1, 5) == 1)
						{
							z.velocity.Y += -0.2f;
						}
						continue;
					}
				
				}

				if (z.position.Y > desiredHeroYPosition + 220)
				{
					Sandbox.Self.particleLayers[z.actualLayer].RemoveParticle(z);
					listThebries.Remove(z);
				}
			}

			// The spawn chance each frame equals alpha, so at full strength (0.92) most frames add
			// a piece.
			if (RNG.NextFloat() < alpha)
			{

				string name = names[RNG.NextInt(0, names.Length)];
				// A small chance replaces the piece with a rare one.
				if (RNG.NextInt(0, 110) == 0)
				{
					name = rareNames[RNG.NextInt(0, rareNames.Length)];
				}

				var layer = RNG.NextInt(2, 4);
				// Spawn X is 2100 or 2650, inside the swirl band, and Y is within 200 of the
				// target height.
				var def = new DebrisParticle(Loader.LoadTexture("Particles/" + name, Loader.ContentGroup.LEVEL), new Vector2(Position.X = (RNG.NextInt(0, 2) == 0 ? 2100 : 2650), desiredHeroYPosition + RNG.NextInt(-200, 200)), layer);
				Sandbox.Self.particleLayers[layer].AddSimpleParticle(def);

				listThebries.Add(def);
			}
		}

		void AddParticle()
		{
            // Smoke stops once the stage-change switch is set.
            if (stageFinished.value)
                return;

			var cameraArea = Sandbox.Self.camera.GetCameraBounds();

			// One puff starts just past the right edge of the camera, up to 48 above the top, and
			// drifts left on layer 3; the second, below, starts past the left edge and drifts
			// right on layer 1.
			var particlePosition = RNG.NextVector2(cameraArea.Right, cameraArea.Right + 16, cameraArea.Top - 48, cameraArea.Bottom);
			var particle = new Particle(Loader.LoadTexture("Particles/smokey", Loader.ContentGroup.LEVEL), particlePosition);
			particle.alpha = 0.4f;
			particle.alphaDecay = 0.005f;
			particle.scale = RNG.NextFloat(0.6f, 1.3f);
			particle.scaleVariation = RNG.NextFloat(0.01f, 0.02f);
			particle.velocity = RNG.NextVector2(-10, -5, 0, 4);
			particle.color = Color.GhostWhite;
			Sandbox.Self.particleLayers[3].AddSimpleParticle(particle);

			particlePosition = RNG.NextVector2(cameraArea.Left - 16, cameraArea.Left, cameraArea.Top - 48, cameraArea.Bottom);
			particle = new Particle(Loader.LoadTexture("Particles/smokey", Loader.ContentGroup.LEVEL), particlePosition);
			particle.alpha = 0.4f;
			particle.alphaDecay = 0.005f;
			particle.scale = RNG.NextFloat(0.6f, 1.3f);
			particle.scaleVariation = RNG.NextFloat(0.01f, 0.02f);
			particle.velocity = RNG.NextVector2(5, 10, 0, 4);
			particle.color = Color.GhostWhite;
			Sandbox.Self.particleLayers[1].AddSimpleParticle(particle);
		}

		void AdjustFocusPoint()
		{
			// Each loop below wraps the point back by one camera size. For example, if the camera
			// width is 1280 and the offset is 2000, the point ends 720 right of the centre, inside
			// the view.
			var cameraArea = Sandbox.Self.camera.GetCameraBounds1284();
			focusPoint = cameraArea.Center.ToVector2() + offset;

			while (focusPoint.X > cameraArea.Right)
			{
				focusPoint.X -= cameraArea.Width;
			}
			while (focusPoint.Y > cameraArea.Bottom)
			{
				focusPoint.Y -= cameraArea.Height;
			}

			focusPoint2 = cameraArea.Center.ToVector2();
			focusPoint2.X -= offset.X * 1.5f;
			focusPoint2.Y -= offset.Y * 1;
			while (focusPoint2.X < cameraArea.Left)
			{
				focusPoint2.X += cameraArea.Width;
			}
			while (focusPoint2.Y < cameraArea.Top)
			{
				focusPoint2.Y += cameraArea.Height;
			}

		}

		public override void CalculateCollisionBounds()
		{
			// The bounds are the whole camera view, so the tornado overlaps whatever is on screen.
			collisionBounds = Sandbox.Self.camera.GetCameraBounds();
		}

		public override void OnCollide(Object2D otherObject)
		{
			if (!active)
				return;

			base.OnCollide(otherObject);
		}

		
		public override void Trigger()
		{
			active = true;
			desiredHeroYPosition = Sandbox.Self.hero.Position.Y;

            // The loop starts silent, and Update raises its volume as alpha grows.
            ChannelVentaia = SoundManager.PlaySceneSoundFX("Ventania final", false);
			ChannelVentaia.setVolume(0f);
		}

		/// <summary>
		/// Lifts the hero: gravity is turned off, the falling state is forced, and the current
		/// height becomes the target that MoveHero raises.
		/// </summary>
		public static void GoHero()
		{
			heroIsGo = true;
			Sandbox.Self.hero.ApplyGravity = false;
			desiredHeroYPosition = Sandbox.Self.hero.Position.Y;
			Sandbox.Self.hero.ChangeState("falling",false);
		}
		void MoveHero()
		{

			if (heroIsGo)
			{
				// The hero and the target both rise 1 per frame. With UP the hero rises 3 per
				// frame; with DOWN it sinks 1 per frame.
				Sandbox.Self.hero.Position.Y -= 1;
				desiredHeroYPosition--;
				if (Sandbox.Self.hero.currentState.name.Contains("idle") || Sandbox.Self.hero.currentState.name.Contains("walk"))
				{
					Sandbox.Self.hero.ChangeState("falling",false);
				}
				
				Sandbox.Self.hero.ApplyGravity = false;
				Sandbox.Self.hero.Velocity.Y = 0;

				if (Controller.KeyDown(KeyAction.Command.UP))
				{
					Sandbox.Self.hero.Position.Y -= 2;
				}
				if (Controller.KeyDown(KeyAction.Command.DOWN))
				{
					Sandbox.Self.hero.Position.Y += 2;
				}

				// The hero stays within 80 of the target, so it cannot leave the lift band.
				Sandbox.Self.hero.Position.Y = MathHelper.Clamp(Sandbox.Self.hero.Position.Y, desiredHeroYPosition - 80, desiredHeroYPosition + 80);

				// The camera is both overridden and hard-set to the hero's X and the target Y, and
				// the camera manager's gley values are cleared, so the view follows the lift with
				// no easing.
				Sandbox.Self.camera.OverridePosition(new Vector2(Sandbox.Self.hero.Position.X, desiredHeroYPosition));
				Sandbox.Self.camera.tweenFactor = 1;

				Sandbox.Self.cameraManager.gleyOffset = 0;
				Sandbox.Self.cameraManager.storedGley = 0;
				Sandbox.Self.camera.HardsetPosition(new Vector2(Sandbox.Self.hero.Position.X, desiredHeroYPosition));
				// Dash is re-enabled every frame while lifting.
				Sandbox.Self.hero.isDashAvaible = true;
			}
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			// Four copies 2x2, each placed by the background texture's size and ending at
			// focusPoint2, tile the area around the wrapped point.
			spriteBatch.Draw(frontTexture, focusPoint2 - bgSize, Color.White * alpha);
			spriteBatch.Draw(frontTexture, focusPoint2 - new Vector2(0, bgSize.Y), Color.White * alpha);
			spriteBatch.Draw(frontTexture, focusPoint2 - new Vector2(bgSize.X, 0), Color.White * alpha);
			spriteBatch.Draw(frontTexture, focusPoint2, Color.White * alpha);
		}

		public void DrawBG(SpriteBatch spriteBatch)
		{
			spriteBatch.Draw(bgTexture, focusPoint - bgSize, Color.White * alpha);
			spriteBatch.Draw(bgTexture, focusPoint - new Vector2(0, bgSize.Y), Color.White * alpha);
			spriteBatch.Draw(bgTexture, focusPoint - new Vector2(bgSize.X, 0), Color.White * alpha);
			spriteBatch.Draw(bgTexture, focusPoint, Color.White * alpha);
		}
	}

	/// <summary>
	/// Only draws the tornado's background layer on sprite layer 1; BigTornado.OnDestroy kills it.
	/// </summary>
	class TornadoBG : Object2D
	{
		private BigTornado reference;
		public TornadoBG(BigTornado tornado):base(null)
		{
			reference = tornado;
			spriteLayer = 1;
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			reference.DrawBG(spriteBatch);
		}
	}

	class DebrisParticle : Particle
	{
		/// <summary>
		/// The particle layer the piece is in now; BigTornado reads it when moving or removing the
		/// piece.
		/// </summary>
		public int actualLayer;
		
		public DebrisParticle(Texture2D texture, Vector2 position, int actualLayer) : base(texture, position)
		{
			this.actualLayer = actualLayer;
			// Each piece gets a random angle and random flips, half scale and a starting vertical
			// speed from -3 to 1.
			angle = MathHelper.ToRadians(RNG.NextInt(0, 360));
			spriteEffect = (RNG.NextInt(0, 2) == 0) ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
			if (RNG.NextInt(0, 2) == 0)
			{
				spriteEffect |= SpriteEffects.FlipVertically;
			}
			scale = 0.5f;
			velocity.Y = RNG.NextFloat(-3, 1);
		}
	}
}
