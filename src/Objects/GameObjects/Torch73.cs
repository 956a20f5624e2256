using System;
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
using static MelneTia.Loader;

namespace MelneTia.Objects.GameObjects
{
	// Token: 0x02000142 RID: 322
	internal class Torch73 : Object2D, ILightSource, IBurnable
	{
		// Token: 0x040009C0 RID: 2496
		private bool _isLit;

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
				if (_isLit != value)
				{
					_isLit = value;
					animation.SetAnimation(value ? "lit" : "unlit", false);
				}
			}
		}

		// Token: 0x06000860 RID: 2144 RVA: 0x0003C278 File Offset: 0x0003A478
		public Torch73(float intensity, float radius, bool isLit, int litTime, int offTime, int timeOffset, Vector2 position) : base(null)
		{
			this.intensity = intensity;
			this.radius = radius;
			Position = position;
			lowPriority = true;
			intensityMultiplier = ((!isLit) ? 0.075f : 1f);
			collidesWithSolid = false;
			isTimed = (litTime > 0 && offTime > 0);
			timeCounter = timeOffset;
			this.litTime = litTime;
			this.offTime = offTime;
			if (isTimed)
			{
				animation = new Animation(Loader.LoadTexture("Objects/timed_torch"));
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
				SoundManager.CreateSound("Lampada caveira on", "Content/Sound/Level 3/Lampada caveira on.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
				SoundManager.CreateSound("Lampada caveira off", "Content/Sound/Level 3/Lampada caveira off.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			}
			else
			{
				animation = new Animation(Loader.LoadTexture("Objects/torch73"));
				animation.AddAnimationC("unlit", 32, 32, 1, 32, Animation.LoopType.FixedLastFrame);
				animation.AddAnimationC("lit", 32, 32, 4, 6, Animation.LoopType.InfiniteLoop, 32, 0, 0, 0, null);
				animation.SetAnimation("unlit", false);
				SoundManager.CreateSound("Vela acendendo", "Content/Sound/Level 3/Vela acendendo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			}
			this.isLit = isLit;
			spriteLayer = 1;
		}

		// Token: 0x06000861 RID: 2145 RVA: 0x0003C3E6 File Offset: 0x0003A5E6
		private bool OnScreen()
		{
			return Sandbox.Self.camera.GetCameraBounds().Contains(Position.ToPoint());
		}

		// Token: 0x06000862 RID: 2146 RVA: 0x00033038 File Offset: 0x00031238
		public override void CalculateCollisionBounds()
		{
			if (isLit)
			{
				collisionBounds = Rectangle.Empty;
				return;
			}
			collisionBounds = new Rectangle(Position.intX(), Position.intY(), 32, 32);
		}

		// Token: 0x06000863 RID: 2147 RVA: 0x0003C428 File Offset: 0x0003A628
		public override void Update(GameTime gameTime)
		{
			animation.Update();
			counter += 0.05f;
			counter %= 30f;
			if (isTimed)
			{
				if (triggered)
				{
					isLit = (timeCounter < litTime);
					timeCounter++;
					if (timeCounter > litTime + offTime)
					{
						timeCounter = 0;
					}
				}
				else
				{
					isLit = false;
				}
			}
			intensityMultiplier = MathHelper.Lerp(intensityMultiplier, (!isLit) ? 0f : 1f, 0.07f);
			UpdateLight();
			base.Update(gameTime);
		}

		// Token: 0x06000864 RID: 2148 RVA: 0x0003308C File Offset: 0x0003128C
		public Light GetLight()
		{
			light.Color = new Color(255, 210, 210);
			light.Intensity = intensity * intensityMultiplier + (float) Math.Sin(counter) * 0.05f;
			light.SetScale = radius * 2f;
			light.Enabled = true;
			light.Position = new Vector2(Position.X + 16f, Position.Y - 16f);
			light.ShadowType = Sandbox.Self.shadowtype;
			return light;
		}

		// Token: 0x06000865 RID: 2149 RVA: 0x0003314C File Offset: 0x0003134C
		public void UpdateLight()
		{
			if (!Sandbox.Self.EnableLighting)
			{
				return;
			}
			light.Intensity = intensity * intensityMultiplier + (float) Math.Sin(counter) * 0.05f;
			light.SetScale = radius * 2f;
			light.Position = new Vector2(Position.X + 16f, Position.Y - 16f);
		}

		// Token: 0x06000866 RID: 2150 RVA: 0x0002CCBD File Offset: 0x0002AEBD
		public override void Draw(SpriteBatch spriteBatch)
		{
			animation.Draw(spriteBatch, Position);
		}

		// Token: 0x06000867 RID: 2151 RVA: 0x000331CE File Offset: 0x000313CE
		public void Burn(HeroFireball fireball)
		{
			if (!isTimed)
			{
				isLit = true;
				SoundManager.PlaySceneSoundFX("Vela acendendo", false);
			}
		}

		// Token: 0x06000868 RID: 2152 RVA: 0x00008F37 File Offset: 0x00007137
		public bool GetBurnHurtImmunity(HeroFireball fireball)
		{
			return false;
		}

		// Token: 0x06000869 RID: 2153 RVA: 0x0003C4F2 File Offset: 0x0003A6F2
		public override void Trigger()
		{
			triggered = true;
		}
	}
}
