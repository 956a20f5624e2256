/*
 * A wall drawn from a level texture that blocks until GlitchWall is called, then fades out through
 * a glitch shader and stops colliding. Each update steps a 0-to-1 progress by 1/90 and linearly
 * interpolates the shader's alpha and glitch parameters from it. Past 0.2 progress the wall turns
 * non-solid. Draw renders the texture through the shader into a render target sized to the drawing
 * area when the shader reports enabled, and otherwise draws the texture directly.
 */
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
	class GlitchedWall : InvisibleWall
	{
		private Rectangle _area;
		private Rectangle _drawingArea;
		private RenderTarget2D _renderTarget;
		private Texture2D _texture;
		private GlitchAlphaShader _shader;
		private float _shaderProgress;
		private bool _transitioning;

		public GlitchedWall(Rectangle area, int id) : base(area, false, false, false)
		{
			_drawingArea = area;
			_area = area;
			// The collision box is 64 smaller than the drawn area on each side; for id 2 it grows
			// back by 32, giving a net 32 inset.
			_area.Inflate(-64, -64);
			if (id == 2)
				_area.Inflate(32, 32);

			// This render target is reused by every shaded draw and disposed in the finalizer.
			_renderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, _drawingArea.Width, _drawingArea.Height);

			_texture = Loader.LoadTexture(GetFileName(id), Loader.ContentGroup.LEVEL);
			_shader = new GlitchAlphaShader();
		
			ResetShaderValues();
			isHookable = false;
		    lowPriority = true;
		}
	 
		private static string GetFileName(int id)
		{
			switch (id)
			{
				case 0: return "Levels/10/Objects/fakeWall";
				case 1: return "Levels/10/areaSecreta";
				case 2: return "Levels/10/Objects/map4";
				default: return "Levels/10/Objects/fakeWall";
			}
		}
		private void ResetShaderValues()
		{
			_transitioning = false;
			_shaderProgress = 0.0f;
		}

		public void GlitchWall()
		{
			// Resetting first lets a repeated call restart the fade from progress 0.
			ResetShaderValues();
			_transitioning = true;
		}

		public override void Update(GameTime gameTime)
		{
			UpdateTransition();
			base.Update(gameTime);
		}

		private void UpdateTransition()
		{
			if (!_transitioning)
				return;

			// A step of 1/90 reaches 1 after 90 updates. Collision turns off once progress exceeds
			// 0.2, about 18 updates in.
			_shaderProgress = _shaderProgress.StepTowards(1.0f, 1 / (6 * 15f));
			ignoresCollision = _shaderProgress > 0.2f;
			isSolid = !ignoresCollision;
			_shader.AlphaControlParam = MathHelper.Lerp(1, 0, _shaderProgress);
			_shader.GlitchnessBoxes = MathHelper.Lerp(0.01f, 0.1f, _shaderProgress);
			_shader.GlitchnessLines = MathHelper.Lerp(0.2f, 0.1f, _shaderProgress);
			_shader.RandomDelay = (int)MathHelper.Lerp(7, 4, _shaderProgress);
			_shader.RandomDelayLines = (int)MathHelper.Lerp(2, 5, _shaderProgress);
			// Alpha is 1 minus progress, so this block runs only once progress passes 0.7. For
			// example, at 0.8 the lines addition is -0.06 and the boxes addition is 0.16.
			if(_shader.AlphaControlParam < 0.3f)
			{
				_shader.AlphaAditionLinesParam = MathHelper.Lerp(-0.3f, 0.0f, _shaderProgress);
				_shader.AlphaAditionBoxesParam = MathHelper.Lerp(-0.4f, 0.3f, _shaderProgress);
			}
		}
		public override void CalculateCollisionBounds() => collisionBounds = _area;

		public override void Draw(SpriteBatch spriteBatch)
		{
			_shader.Prepare();
			if(_shader.IsEnabled())
			{
				RenderTarget2D appliedTarget = HeroGame.Self.ExtraBatch.ApplyShader(_texture, _texture.Bounds, _texture.Bounds, Color.White, _shader.GetEffect(), _renderTarget);
				spriteBatch.Draw(appliedTarget, _drawingArea, Color.White);
			}
			else
				spriteBatch.Draw(_texture, _drawingArea, Color.White);
		}

		~GlitchedWall()
		{
			_renderTarget.Dispose();
		}
	}
}
