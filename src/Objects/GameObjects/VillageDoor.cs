using System.Linq;
using MelneTia.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;

namespace MelneTia.Objects.GameObjects
{
	/// <summary>
	/// Represents a doorway between outside and inside a building
	/// </summary>
	class VillageDoor : AnimatedObject
	{
		Object2D otherObject;

		Object2D transition;
		public bool transitioning = false;
		public bool appearing = false;
		private bool IsGoingIn;
		private bool ExitLookLeft;

		/// <summary>
		/// Creates a new VillageDoor object
		/// </summary>
		/// <param name="area">Area of the object</param>
		/// <param name="invis">Wether the object should be invisible</param>
		public VillageDoor(Rectangle area, bool invis, bool IsGoingIn, bool ExitLookLeft) : base(Loader.LoadTexture("Levels/0/porta", Loader.ContentGroup.LEVEL))
		{
			animation.AddAnimationC("idle",    96, 96, 1,  6,	Animation.LoopType.FixedLastFrame, 0, 0, 0, 0);
			animation.AddAnimationC("opening", 96, 96, 5,  6,	Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, Move);
			animation.AddAnimationC("closing", 96, 96, new int[]{4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 3, 2, 1, 0}, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, Reset); 
			animation.SetAnimation("idle");

			if (invis) animation.alpha = 0f;

			area.Inflate(-6, 0);
			collisionBounds = area;

			transition = new VillageDoorTransition();
			transition.alpha = 0f;

			SoundManager.CreateSound("Porta", @"Content/Sound/Level 0/Porta.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

			this.IsGoingIn = IsGoingIn;
			this.ExitLookLeft = ExitLookLeft;
		}

		/// <summary>
		/// Executes when the object is initialized, after it has been added to the scene
		/// </summary>
		public override void Initialize()
		{
			Sandbox.Self.AddObject(transition);
			otherObject = Sandbox.Self.GetObjectsByName<Object2D>(name).First(x => x != this);
			
			base.Initialize();
		}

		public override void CalculateCollisionBounds()
		{}

		/// <summary>
		/// Updates the object
		/// </summary>
		/// <param name="gameTime"></param>
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			// Starting the animation and the transition to change the scene
			if (animation.currentAnimation.name == "closing") return;

			if (animation.currentAnimation.name == "idle" && Controller.KeyPressed(KeyAction.Command.UP) && Sandbox.Self.hero.heroOnGroundInThePast.Contains(true) && collisionBounds.Contains(Sandbox.Self.hero.collisionBounds))
			{
				Sandbox.Self.hero.ChangeState(IsGoingIn ? "walkingIn" : "walkingOut", false);
				animation.SetAnimation("opening", false);

				Sandbox.Self.hero.Velocity.Y = 0f;
				Sandbox.Self.hero.Velocity.X = 0f;
				Sandbox.Self.hero.Position   = Sandbox.Self.hero.previousPosition;

				Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;

				SoundManager.PlaySceneSoundFX("Porta").setVolume(0.5f);
			}
			// Executes the scene transfer transition to see if a new scene starts
			if (transitioning)
			{
				transition.alpha += 0.05f;

				if (transition.alpha >= 2f)
				{
					Sandbox.Self.hero.Position = otherObject.collisionBounds.Center.ToVector2();
					Sandbox.Self.camera.HardsetPosition(otherObject.collisionBounds.Center.ToVector2());

					float oldTween = Sandbox.Self.camera.tweenFactor;
					Sandbox.Self.camera.tweenFactor = 1f;
					Sandbox.Self.camera.Update();
					Sandbox.Self.camera.tweenFactor = oldTween;

					if (otherObject is VillageDoor)
					{
						(otherObject as VillageDoor).animation.SetAnimation("closing", false);
					}

					transitioning = false;
					appearing = true;
					Sandbox.Self.hero.ChangeState(IsGoingIn ? "walkingIn" : "walkingOut", false);
				}
			}

			// Sees if the new scene has already started and reverts the animation transition to reveal it
			if (appearing)
			{
				if(transition.alpha <= 0.4f)
				{
					Sandbox.Self.hero.ChangeState("idle", false);
					Sandbox.Self.hero.LockHero();

					Sandbox.Self.cameraManager.gleyOffset = 0;
					
					if (Sandbox.Self.currentWorld != 1 && Sandbox.Self.currentStage == 0)
					{
                        Sandbox.Self.hero.animation.flip = ExitLookLeft ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
						Sandbox.Self.cameraManager.horizontalState = ExitLookLeft ? CameraManager.HorizontalState.FORWARD : CameraManager.HorizontalState.BACKWARDS;
					}
				}

				transition.alpha -= 0.025f;

				if (transition.alpha <= 0f)
				{
					transitioning = false;
					appearing     = false;
					Sandbox.Self.hero.UnlockHero();
					animation.SetAnimation("idle", false);
				}
			}
		}


		/// <summary>
		/// Initializes the scene change effect
		/// </summary>
		void Move()
		{
			transitioning = true;
			appearing     = false;
		}

		void Reset()
		{
			animation.SetAnimation("idle", false);
		}

		/// <summary>
		/// Draws the object
		/// </summary>
		/// <param name="spriteBatch"></param>
		public override void Draw(SpriteBatch spriteBatch)
		{
			animation.Draw(spriteBatch, Position);

			if (HeroGame.DrawDebug)
				spriteBatch.DrawRectangle(collisionBounds, Color.LawnGreen);
		}
	}

	class VillageDoorTransition : Object2D
	{
		public VillageDoorTransition() : base(Loader.LoadTexture("pixel", Loader.ContentGroup.LEVEL))
		{
			spriteLayer = 4;
			ignoresCollision = true;
			collidesWithSolid = false;
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			if (alpha > 0f)
				spriteBatch.Draw(texture, Sandbox.Self.camera.GetCameraBounds(), Color.Black * alpha);
		}
	}
}
