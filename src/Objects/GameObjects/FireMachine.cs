/*
 * A furnace that a hero fireball sets off once, then runs a timed sequence: it burns, closes with
 * steam, starts a looping motor and, 180 updates after the hit, turns on every trigger switch and
 * frees the hero. Burn sets _triggered and locks the hero, and Update then counts _stateCounter
 * and sets _done at the end. The two looping channels fade toward full volume on screen and toward
 * silence off it. The point light follows the trigger state through UpdateLight and GetLight.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.Projectiles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using MelneTia.Scenes;

namespace MelneTia.Objects.GameObjects
{
	class FireMachine : Object2D, IBurnable, ILightSource
	{
		List<Switch> _triggerSwitches;
		bool _triggered, _done;
		Animation _animation;
		FMOD.Channel _motorChannel, _queimandoChannel;
		float _lightIntensity;
		Penumbra.PointLight light = new Penumbra.PointLight();
		int _stateCounter;

		public bool Subsolo;

		public FireMachine(string triggerSwitches, bool subsolo) : base(null)
		{
			_animation = new Animation(Loader.LoadTexture("Objects/Bridge/boiler"));

			_animation.AddAnimationC("idle", 50, 50, 1, 10, Animation.LoopType.FixedLastFrame);
			_animation.AddAnimationC("burn", 50, 50, 3, 7, Animation.LoopType.InfiniteLoop, 0, 50);
			_animation.AddAnimationC("close", 50, 50, 6, 7, Animation.LoopType.FixedLastFrame, 0, 100);
			_animation.AddAnimationC("loopClosed", 50, 50, 3, 7, Animation.LoopType.InfiniteLoop, 0, 150);
			_animation.SetAnimation("idle");

			collidesWithSolid = false;

			_triggerSwitches = SwitchManager.local.GetSwitches(triggerSwitches);

			lowPriority = true;
			Subsolo = subsolo;

			SoundManager.CreateSound("Fornalha Motor", @"Content/Sound/Level 1/Fornalha Motor.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
			SoundManager.CreateSound("Fornalha queimando", @"Content/Sound/Level 1/Fornalha queimando.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
			SoundManager.CreateSound("steam", @"Content/Sound/Level 1/steam.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
		}

		public void Burn(HeroFireball fireball)
		{
			// Later fireballs do nothing, so the sound and the hero lock start only once.
			if (_triggered) return;

			_triggered = true;
			_animation.SetAnimation("burn");

			_queimandoChannel = SoundManager.PlaySound("Fornalha queimando", false, ChannelGroupManager.SceneFX);
			_queimandoChannel.setVolume(0.4f);

			Sandbox.Self.hero.LockHero();
		}

		public bool GetBurnHurtImmunity(HeroFireball fireball)
		{
			return false;
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			_animation.Update();

			UpdateChannelsVolume();

			// Until the furnace is triggered, and after the switches are set, only the animation
			// and channel volumes update.
			if (!_triggered || _done) return;

			_stateCounter++;
			if (_stateCounter == 60)
			{
				_animation.SetAnimation("close");
				SoundManager.PlaySound("steam", false, ChannelGroupManager.SceneFX).setVolume(0.7f);
			}

			// Once the animation has switched to loopClosed this no longer matches, so the motor
			// sound starts only once.
			if (_animation.Is("close") && _animation.animationEnded)
			{
				_motorChannel = SoundManager.PlaySound("Fornalha Motor", false, ChannelGroupManager.SceneFX);
				_motorChannel.setVolume(0.4f);
				_animation.SetAnimation("loopClosed");
			}

			if (_stateCounter == 180)
			{
				foreach (Switch s in _triggerSwitches)
					s.value = true;

				_done = true;
				Sandbox.Self.hero.UnlockHero();
			}

			UpdateLight();
		}

		private void UpdateChannelsVolume()
		{
			// hasHandle is false until the channel has been assigned from PlaySound.
			if (_motorChannel.hasHandle())
			{
				var isPlaying = false;
				(_motorChannel).isPlaying(out isPlaying);

				if (isPlaying)
				{
					var volume = 0f;
					(_motorChannel).getVolume(out volume);

					// Lerping toward 1.1 or -0.1 rather than 1 or 0 lets the volume cross the ends
					// instead of only nearing them; from 0.4 on screen, one step gives 0.435.
					if (onScreen)
					{
						(_motorChannel).setVolume(MathHelper.Lerp(volume, 1.1f, 0.05f));
					}
					else
					{
						(_motorChannel).setVolume(MathHelper.Lerp(volume, -0.1f, 0.05f));
					}
				}
			}

			if (_queimandoChannel.hasHandle())
			{
				var isPlaying = false;
				(_queimandoChannel).isPlaying(out isPlaying);

				if (isPlaying)
				{
					var volume = 0f;
					(_queimandoChannel).getVolume(out volume);

					if (onScreen)
					{
						(_queimandoChannel).setVolume(MathHelper.Lerp(volume, 1.1f, 0.05f));
					}
					else
					{
						(_queimandoChannel).setVolume(MathHelper.Lerp(volume, -0.1f, 0.05f));
					}
				}
			}
		}

		public override void CalculateCollisionBounds()
		{
			base.CalculateCollisionBounds();
			// Replaces the base result with a 16 by 32 box offset 16 pixels right of Position.
			collisionBounds = new Rectangle((int)Position.intX() + 16, (int)Position.intY(), 16, 32);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			base.Draw(spriteBatch);
			_animation.Draw(spriteBatch, Position + new Vector2(0, -2));
		}

		public Penumbra.Light GetLight()
		{
			light.Color = Color.LightGoldenrodYellow;
			light.Intensity = _lightIntensity;
			light.SetScale = 256f;
			light.AutoControlEnabled = true;
			// Stays off until Burn runs.
			light.Enabled = _triggered;
			light.OverrideDisabledWhenDistant = true;
			light.Position = collisionBounds.Center.ToVector2();
			light.ShadowType = Sandbox.Self.shadowtype;
			return light;
		}

		public void UpdateLight()
		{
			if (!Sandbox.Self.EnableLighting)
				return;

			// Eases 7 percent per update toward 1 once triggered, so after 10 updates it is about
			// 0.52. It is called only from Update's triggered sequence.
			_lightIntensity = MathHelper.Lerp(_lightIntensity, (_triggered ? 1f : 0f), 0.07f);

			light.Intensity = _lightIntensity;
			light.Enabled = _triggered;
			light.Position = collisionBounds.Center.ToVector2();
		}
	}
}
