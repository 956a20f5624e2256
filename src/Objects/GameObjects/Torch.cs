/*
 * Torch is a light source and burnable object with two kinds. Timed torches, with litTime and
 * offTime both positive, stay unlit until Trigger and then cycle lit and unlit on a counter;
 * untimed torches stay as created until a fireball lights them. Changing isLit switches the
 * animation and, through dirtyBounds, the collision bounds: an unlit torch has a 32 by 32
 * rectangle, a lit one none. Each update eases intensityMultiplier toward 1 or 0, adds a sine
 * flicker and writes the result into the point light.
 */
using System;
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.Platforms;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
using static MelneTia.Loader;

namespace MelneTia.Objects.GameObjects
{
	// Token: 0x02000142 RID: 322
	internal class Torch : Object2D, ILightSource, IBurnable
	{
		// Token: 0x040009C0 RID: 2496
		private bool _isLit;

		// Token: 0x040009C1 RID: 2497
		private bool dirtyBounds = true;

		// Token: 0x040009C2 RID: 2498
		private bool isTimed;

		// Token: 0x040009C3 RID: 2499
		private bool triggered;

		// Token: 0x040009C4 RID: 2500
		public float intensity;

		// Token: 0x040009C5 RID: 2501
		public float radius;

		// Token: 0x040009C6 RID: 2502
		public float intensityMultiplier;

		// Token: 0x040009C7 RID: 2503
		private float counter;

		// Token: 0x040009C8 RID: 2504
		private int timeCounter;

		// Token: 0x040009C9 RID: 2505
		private int litTime;

		// Token: 0x040009CA RID: 2506
		private int offTime;

		// Token: 0x040009CB RID: 2507
		private PointLight light = new PointLight();

		// Token: 0x040009CC RID: 2508
		private Rectangle torchCollision;

		// Token: 0x040009CD RID: 2509
		private Animation animation;

		// Token: 0x170001FE RID: 510
		// (get) Token: 0x06000858 RID: 2136 RVA: 0x0003BF94 File Offset: 0x0003A194
		public bool isLit
		{
			get
			{
				return _isLit;
			}
			set
			{
				// Acts only on a change, so the per-update assignments from a timed cycle do not
				// restart the animation; the dirty flag makes CalculateCollisionBounds recompute
				// once.
				if (_isLit != value)
				{
					_isLit = value;
					animation.SetAnimation(value ? "lit" : "unlit", false);
					dirtyBounds = true;
				}
			}
		}

		// Token: 0x06000860 RID: 2144 RVA: 0x0003C278 File Offset: 0x0003A478
		public Torch(float intensity, float radius, bool isLit, int litTime, int offTime, int timeOffset, Vector2 position) : base(null)
		{
			this.intensity = intensity;
			this.radius = radius;
			Position = position;
			lowPriority = true;
			// Lit torches start at full strength, unlit ones at 0.075; Update then eases toward 1
			// or 0.
			intensityMultiplier = ((!isLit) ? 0.075f : 1f);
			collidesWithSolid = false;
			// Both durations must be positive; litTime 60 with offTime 0 gives an untimed torch.
			isTimed = (litTime > 0 && offTime > 0);
			// timeOffset sets the starting point in the cycle, so torches with equal durations can
			// run out of step.
			timeCounter = timeOffset;
			this.litTime = litTime;
			this.offTime = offTime;
			if (isTimed)
			{
				// World 9 uses a 32 by 64 sheet and lifts the torch 16 pixels.
				if (Sandbox.Self.currentWorld != 9)
				{
					animation = new Animation(Loader.LoadTexture("Objects/timed_torch"));
					// Each "unlit" or "lit" animation plays once, then its callback switches to
					// the looping variant and plays the sound only when the torch is on screen.
					animation.AddAnimationC("unlit", 32, 32, 1, 6, Animation.LoopType.FixedLastFrame, 128, 0, 0, 0, delegate
					{
						animation.SetAnimation("unlit2", false);
						if (OnScreen())
						{
							SoundManager.PlaySceneSoundFX("Lampada caveira off", false);
						}
					});
					animation.AddAnimationC("unlit2", 32, 32, 4, 6);
					animation.AddAnimationC("lit", 32, 32, 1, 6, Animation.LoopType.FixedLastFrame, 128, 0, 0, 0, delegate
					{
						animation.SetAnimation("lit2", false);
						if (OnScreen())
						{
							SoundManager.PlaySceneSoundFX("Lampada caveira on", false);
						}
					});
					animation.AddAnimationC("lit2", 32, 32, 4, 6, Animation.LoopType.InfiniteLoop, 160, 0, 0, 0, null);
				}
				else
				{
					animation = new Animation(Loader.LoadTexture("Levels/9/flameskulls"));
					animation.AddAnimationC("unlit", 32, 64, 1, 6, Animation.LoopType.FixedLastFrame, 384, 0, 0, 0, delegate
					{
						animation.SetAnimation("unlit2", false);
						if (OnScreen())
						{
							SoundManager.PlaySceneSoundFX("Lampada caveira off", false);
						}
					});
					animation.AddAnimationC("unlit2", 32, 64, 5, 6);
					animation.AddAnimationC("lit", 32, 64, 3, 6, Animation.LoopType.FixedLastFrame, 160, 0, 0, 0, delegate
					{
						animation.SetAnimation("lit2", false);
						if (OnScreen())
						{
							SoundManager.PlaySceneSoundFX("Lampada caveira on", false);
						}
					});
					animation.AddAnimationC("lit2", 32, 64, 4, 6, Animation.LoopType.InfiniteLoop, 256, 0, 0, 0, null);
					animation.SetAnimation("unlit", false);
					Position.Y -= 16f;
				}
				SoundManager.CreateSound("Lampada caveira on", "Content/Sound/Level 3/Lampada caveira on.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
				SoundManager.CreateSound("Lampada caveira off", "Content/Sound/Level 3/Lampada caveira off.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			}
			else
			{
				animation = new Animation(Loader.LoadTexture("Objects/torch"));
				animation.AddAnimationC("unlit", 32, 32, 1, 32, Animation.LoopType.FixedLastFrame);
				animation.AddAnimationC("lit", 32, 32, 4, 6, Animation.LoopType.InfiniteLoop, 32, 0, 0, 0, null);
				animation.SetAnimation("unlit", false);
				SoundManager.CreateSound("Vela acendendo", "Content/Sound/Level 3/Vela acendendo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			}
			// Collisions with these types are ignored.
			ignoreCollisionWith.Add(typeof(Torch));
			ignoreCollisionWith.Add(typeof(Coin));
			ignoreCollisionWith.Add(typeof(InvisibleWall));
			ignoreCollisionWith.Add(typeof(FallingPlatform));
			ignoreCollisionWith.Add(typeof(Door));
			// A lit torch ignores collisions; Burn sets the same when lighting it.
			ignoresCollision = isLit;
			collidesWithSolid = false;
			// Assigned through the property only after animation exists, since the setter calls
			// animation.SetAnimation.
			this.isLit = isLit;
			spriteLayer = 1;
			// Rectangle built once from the position argument; CalculateCollisionBounds reuses it
			// for unlit torches.
			torchCollision = new Rectangle(position.intX(), position.intY(), 32, 32);
		}

		// Token: 0x06000861 RID: 2145 RVA: 0x0003C3E6 File Offset: 0x0003A5E6
		private bool OnScreen()
		{
			// Tests only the top-left point against the camera bounds.
			return Sandbox.Self.camera.GetCameraBounds().Contains(Position.ToPoint());
		}

		// Token: 0x06000862 RID: 2146 RVA: 0x0003C40F File Offset: 0x0003A60F
		public override void CalculateCollisionBounds()
		{
			// Skips work until isLit changes; dirtyBounds starts true so the first call sets
			// bounds.
			if (!dirtyBounds)
			{
				return;
			}
			collisionBounds = (isLit ? Rectangle.Empty : torchCollision);
			dirtyBounds = false;
		}

		// Token: 0x06000863 RID: 2147 RVA: 0x0003C428 File Offset: 0x0003A628
		public override void Update(GameTime gameTime)
		{
			animation.Update();
			// Phase for the sine flicker, wrapping at 30.
			counter += 0.05f;
			counter %= 30f;
			if (isTimed)
			{
				if (triggered)
				{
					// With litTime 60 and offTime 40, timeCounter 0 to 59 is lit and 60 to 100
					// unlit; reaching 101 resets it to 0, so a cycle lasts 101 updates.
					isLit = (timeCounter < litTime);
					timeCounter++;
					if (timeCounter > litTime + offTime)
					{
						timeCounter = 0;
					}
				}
				else
				{
					// Before Trigger a timed torch stays unlit.
					isLit = false;
				}
			}
			// Moves 7% of the remaining gap each update, toward 1 when lit or 0 when not.
			intensityMultiplier = MathHelper.Lerp(intensityMultiplier, (!isLit) ? 0f : 1f, 0.07f);
			UpdateLight();
			base.Update(gameTime);
		}

		// Token: 0x06000864 RID: 2148 RVA: 0x00032B80 File Offset: 0x00030D80
		public Light GetLight()
		{
			light.Color = new Color(255, 210, 210);
			// Flicker adds up to plus or minus 0.05; radius follows intensity, so intensity 1 at
			// full multiplier with sin 0 gives 100.
			light.Intensity = intensity * intensityMultiplier + (float) Math.Sin(counter) * 0.05f;
			light.Scale = new Vector2(radius * 2f, radius * 2f);
			light.Radius = 100f * light.Intensity;
			light.Enabled = true;
			// Centers the light on the 32-pixel sprite by adding 16 on each axis.
			light.Position = new Vector2(Position.X + 16f, Position.Y + 16f);
			light.ShadowType = Sandbox.Self.shadowtype;
			return light;
		}

		// Token: 0x06000865 RID: 2149 RVA: 0x00032C40 File Offset: 0x00030E40
		public void UpdateLight()
		{
			// Skipped when lighting is off; unlike GetLight, intensity is floored at 0.025, and
			// color and shadow type keep what GetLight set.
			if (!Sandbox.Self.EnableLighting)
			{
				return;
			}
			light.Intensity = Math.Max(intensity * intensityMultiplier + (float) Math.Sin(counter) * 0.05f, 0.025f);
			light.Scale = new Vector2(radius * 2f, radius * 2f);
			light.Radius = 100f * light.Intensity;
			light.Enabled = true;
			light.Position = new Vector2(Position.X + 16f, Position.Y + 16f);
		}

		// Token: 0x06000866 RID: 2150 RVA: 0x0002CCBD File Offset: 0x0002AEBD
		public override void Draw(SpriteBatch spriteBatch)
		{
			animation.Draw(spriteBatch, Position);
		}

		// Token: 0x06000867 RID: 2151 RVA: 0x0003C4D3 File Offset: 0x0003A6D3
		public void Burn(HeroFireball fireball)
		{
			// Timed torches ignore fireballs; an untimed one lights, stops blocking and plays its
			// sound, even when already lit.
			if (!isTimed)
			{
				isLit = true;
				ignoresCollision = true;
				SoundManager.PlaySceneSoundFX("Vela acendendo", false);
			}
		}

		// Token: 0x06000868 RID: 2152 RVA: 0x00008F37 File Offset: 0x00007137
		public bool GetBurnHurtImmunity(HeroFireball fireball)
		{
			// Torches have no immunity to fireball hurt.
			return false;
		}

		// Token: 0x06000869 RID: 2153 RVA: 0x0003C4F2 File Offset: 0x0003A6F2
		public override void Trigger()
		{
			// Starts the timed cycle; untimed torches never read this flag.
			triggered = true;
		}
	}
}
