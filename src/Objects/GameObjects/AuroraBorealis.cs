/*
 * Draws an animated aurora backdrop. Each frame it runs three level textures through AuroraShader
 * into an off-screen render target, then draws that target near the camera. Update advances the
 * shader clock and prepares its parameters. PostUpdate moves the object with the camera and passes
 * its X to the shader. Draw then renders the shaded image with the time and position from the same
 * frame.
 */
using MelneTia.Core;
using static MelneTia.Core.KeyAction;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core.Particles;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;

namespace MelneTia.Objects.GameObjects
{
    class AuroraBorealis : Object2D
    {
       
        private AuroraShader _shader;
        private SamplerState[] _samplerStates;
        private RenderTarget2D _renderTexture;

        public AuroraBorealis() : base(Loader.LoadTexture("Levels/6/aurora/1", Loader.ContentGroup.LEVEL))
        {
            _shader = new AuroraShader(
                texture,
                Loader.LoadTexture("Levels/6/aurora/2", Loader.ContentGroup.LEVEL),
                Loader.LoadTexture("Levels/6/aurora/3", Loader.ContentGroup.LEVEL)
                );


            // The target matches the texture size, so the shader output has the same pixel
            // dimensions as the source image.
            _renderTexture = new RenderTarget2D(HeroGame.Self.GraphicsDevice,texture.Width , texture.Height);
            // One wrap sampler for each shader texture, so coordinates outside 0..1 repeat the
            // image instead of clamping.
            _samplerStates = new[] { SamplerState.LinearWrap, SamplerState.LinearWrap, SamplerState.LinearWrap };

            ignoresCollision = true;
            collidesWithSolid = false;
            
            ScaleX = 1.1f;
            spriteLayer = 0;
        }

        public override void Update(GameTime gameTime)
        {
            // Time accumulates in milliseconds, for example about 16.7 per frame at 60 updates per
            // second.
            _shader.Time += (float) gameTime.ElapsedGameTime.TotalMilliseconds;
            _shader.Prepare();
            base.Update(gameTime);
        }
       

        public override void PostUpdate()
        {
            // The single-argument Vector2 constructor puts the same value in X and Y, so a
            // 1000-pixel-wide texture shifts both axes by -50.
            Vector2 focus = Sandbox.Self.cameraPosition + new Vector2( -(float)texture.Width/20f);
            Vector2 orBuffer = Sandbox.Self.camera.effectiveDrawPosition.ToVector2();
            Vector2 cameraCenter = Sandbox.Self.cameraPosition;
            Position = new Vector2(focus.X , focus.Y*1f) + new Vector2(-426,-300);
            // Snaps to whole pixels; the float-to-int conversion truncates toward zero, so 10.7
            // becomes 10.
            Position = Position.ToPoint().ToVector2();
            // The shader receives only 30% of the X position, so X 1000 gives 300.
            _shader.CameraPositionX = Position.X*0.3f;
            base.PostUpdate();
        }

        public override void CalculateCollisionBounds()
        {
         
        }
        

        public override void Draw(SpriteBatch spriteBatch)
        {
            RenderTarget2D target = HeroGame.Self.ExtraBatch.ApplyShader(
                texture,
                texture.Bounds,
                texture.Bounds,
                Color.White,
                _shader.GetEffect(),
                _renderTexture,
                _samplerStates);


            spriteBatch.Draw(target, Position, null, Color.White, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);
        }
    }
}
