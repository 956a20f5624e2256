/*
 * Spawns one background wind gust at a time and draws it with parallax. While no gust is playing,
 * each update has a 1% chance to pick one of three preloaded sprite-sheet animations. The chosen
 * gust is placed at a random point inside a shrunk camera view, and the object moves to a random
 * layer. The gust plays once and drifts right until its animation ends, then it is cleared. Draw
 * offsets it by how far the camera has moved since the gust spawned, scaled separately on each
 * axis.
 */
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects
{
	class BackgroundWind : Object2D
	{
		private Animation _windBeingDrawn;
		private List<Animation> _windAnimationList = new List<Animation>();
		private Vector2 _windPosition;
		/// <summary>
		/// Camera position captured when the gust spawns; Draw compares the current camera against
		/// it to derive the parallax offset.
		/// </summary>
		Vector2 _storedCameraPos;
		float _scrollFactor;
		float _verticalScrollFactor;
        public BackgroundWind(float velocity, float scrollFactor, float verticalScrollFactor) : base(null)
		{
			_scrollFactor = scrollFactor;
			_verticalScrollFactor = verticalScrollFactor;
			Animation animation1 = new Animation(Loader.LoadTexture("Particles/wind1-Sheet"));
			// Each sheet is one row of equal-width frames, so frame width is sheet width divided
			// by frame count (9 here, 8 for the third sheet).
			animation1.AddAnimationC("wind", animation1.spriteSheet.Width / 9, animation1.spriteSheet.Height, 9, 6, Animation.LoopType.FixedLastFrame);
			animation1.SetAnimation("wind", false);
			_windAnimationList.Add(animation1);
			Animation animation2 = new Animation(Loader.LoadTexture("Particles/wind2-Sheet"));
			animation2.AddAnimationC("wind", animation2.spriteSheet.Width / 9, animation2.spriteSheet.Height, 9, 6, Animation.LoopType.FixedLastFrame);
			animation2.SetAnimation("wind", false);
			_windAnimationList.Add(animation2);
			Animation animation3 = new Animation(Loader.LoadTexture("Particles/wind3-Sheet"));
			animation3.AddAnimationC("wind", animation3.spriteSheet.Width / 8, animation3.spriteSheet.Height, 8, 6, Animation.LoopType.FixedLastFrame);
			animation3.SetAnimation("wind", false);
			_windAnimationList.Add(animation3);

			spriteLayer = 4;
			ignoresCollision = true;
		}

		public override void Update(GameTime gameTime)
		{
			UpdateWindCreation();
			UpdateWindAnimation();
		}

		private void UpdateWindCreation()
		{
			if (_windBeingDrawn != null)
				return;
			// At 1% per idle update, a new gust appears after about 100 updates on average.
			if (RNG.NextFloat() < 0.01f)
			{
				_storedCameraPos = Sandbox.Self.cameraPosition;

				_windBeingDrawn = _windAnimationList.GetRandomElement<Animation>(RNG.rand);
				_windBeingDrawn.SetAnimation("wind", true);

				Rectangle camera = Sandbox.Self.camera.GetCameraBounds();
				// Shrinking by 64 per side and shifting up 64 keeps spawn points off the view
				// edges. For example, a 1280x720 view becomes a 1152x592 area that starts 64 above
				// the shrunk top.
				camera.Inflate(-64, -64);
				camera.Y -= 64;
				_windPosition = RNG.NextVector2(camera);
				_windBeingDrawn.alpha = 0.7f;
				Sandbox.Self.MoveObjectToLayer(this, RNG.NextInt(1, 5));
			}
		}

		private void UpdateWindAnimation()
		{
			if (_windBeingDrawn == null)
				return;

			// The finished gust is dropped here so the next update may spawn another; the position
			// still advances on this update.
			if (_windBeingDrawn.animationEnded)
				_windBeingDrawn = null;
			else
				_windBeingDrawn.Update();

			_windPosition.X += 0.4f;
		}

		public override void CalculateCollisionBounds()
		{
		}
		public override void Draw(SpriteBatch spriteBatch)
        {
			if (_windBeingDrawn == null)
				return;
			// Example: the camera moved 100 right since spawn with scrollFactor 0.5. cameraDiff.X
			// is -100 and the modifier is -50, so the gust draws 50 further right and appears to
			// move at half the camera's speed.
			Vector2 cameraDiff = _storedCameraPos - Sandbox.Self.cameraPosition;
			Vector2 modifer = new Vector2(cameraDiff.X * _scrollFactor, cameraDiff.Y * _verticalScrollFactor);
			_windBeingDrawn.DrawCentered(spriteBatch, _windPosition - modifer);
		}
	}
}
