/*
 * A lightning strike standing on a ground position: an 18-step bolt animation plays once. Sound
 * and a screen flash come at one time counter value, camera shake and controller vibration come on
 * frame 13, and the hero can be hurt only from frame 13 on. The object removes itself when the
 * animation finishes and carries a red point light. The constructor flag picks another sound file
 * and a quieter volume under the same sound name.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
namespace MelneTia.Objects
{
	internal class SorcererLightning : AnimatedObject, ILightSource
	{
		private bool _goblinMinibossSound;

		private PointLight light = new PointLight();

		public SorcererLightning(Vector2 position, bool goblinMinibossSound = false)
			: base(Loader.LoadTexture("Objects/thunderbolt", Loader.ContentGroup.LEVEL))
		{
			_goblinMinibossSound = goblinMinibossSound;
			Position = position;
			// Sprite frames 0 to 6 play twice before frames 7 to 10.
			animation.AddAnimationC("boom", 64, 444, new int[18]
			{
				0,
				1,
				2,
				3,
				4,
				5,
				6,
				0,
				1,
				2,
				3,
				4,
				5,
				6,
				7,
				8,
				9,
				10
			}, 4, Animation.LoopType.LoopOnce, 0, 0, 0, 0, null);
			animation.SetAnimation("boom", false);
			spriteLayer = 4;
			if (!goblinMinibossSound)
			{
				SoundManager.CreateSound("lightning_boom", "Content/Enemies/bossSorcerer/Feiticeiro Lightning strike.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			}
			else
			{
				SoundManager.CreateSound("lightning_boom", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Lightining.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			}
			collidesWithSolid = false;
		}

		public override void Update(GameTime gameTime)
		{
			if (animation.timeCounter == 48f)
			{
				FMOD.Channel channel = SoundManager.PlaySceneSoundFX("lightning_boom");
				channel.setVolume(_goblinMinibossSound ? 0.4f : 0.7f);
				Sandbox.Self.AddObject(new ScreenFlash(3, 0.2f));
			}
			// OnCollide also counts hits only from frame 13, so the shake and the damage begin
			// together.
			if (animation.currentFrame == 13)
			{
				Sandbox.Self.cameraManager.ShakeCamera(10, 1f, false, false);
				Core.Controller.VibrateController(10f, 0f);
			}
			base.Update(gameTime);
			if (animation.currentAnimation.isFinished)
			{
				kill = true;
			}
			UpdateLight();
		}

		public override void OnCollide(Object2D otherObject)
		{
			if (otherObject is Hero && animation.currentFrame >= 13)
			{
				// A successful hit clears the goblin boss achievement flag.
				bool flag = (otherObject as Hero).Hurt(4, collisionBounds);
				if (flag)
				{
					GoblinBoss.CanRecieveAchievement = false;
				}
			}
			base.OnCollide(otherObject);
		}

		public override void CalculateCollisionBounds()
		{
			// The box is 48 pixels wide, centred on X, and 444 tall, rising from Position; Draw
			// offsets by -222, half that height, to centre the sprite over the same column.
			collisionBounds = new Rectangle(Position.intX() - 24, Position.intY() - 444, 48, 444);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			animation.DrawCentered(spriteBatch, Position + new Vector2(0f, -222f));
		}

		public Light GetLight()
		{
			light.Color = new Color(255, 80, 80);
			light.Intensity = 1f;
			light.SetScale = 512f;
			light.Enabled = true;
			light.Position = Position;
			light.ShadowType = Sandbox.Self.shadowtype;
			return light;
		}

		public void UpdateLight()
		{
			if (Sandbox.Self.EnableLighting)
			{
				light.Position = Position;
			}
		}
	}
}
