/*
 * A hookshot target that blinks in and out with a glitch animation and a purple point light.
 * Enable sets the flag that Enabled reports and starts the appearing or disappearing animation.
 * Callbacks at the end of those animations switch to the looping visible state or the one-frame
 * invisible state. Light intensity eases toward 0.8 while enabled and toward 0 while disabled, and
 * UpdateLight pushes it to the light on each update when lighting is on. The collision area is
 * fixed to the rectangle given to the constructor.
 */
#region

using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;

#endregion

namespace MelneTia.Objects
{
    internal class WifiHookshotTarget : HookshotTarget, ILightSource
    {
        private PointLight light = new PointLight();
        protected bool _enabled;

        /// <summary>
        /// Owned separately from any base animation, and drawn by this class's Draw.
        /// </summary>
        protected Animation _animation;
        private bool _setRandomAnimationTime;
        private float _lightIntensity;

        public WifiHookshotTarget(Rectangle area)
            : base(area)
        {
            collisionBounds = area;
            collidesWithSolid = false;
            ignoresCollision = true;

            _animation = new Animation(Loader.LoadTexture("Enemies/bossWifi/glitchTarget"));

            // The sheet is a 6x3 grid. "appearing" uses columns 3–5 of row 0, "visible" uses row
            // 1, "dissapering" uses columns 0–2 of row 2, and "invisible" is frame 0 of row 0.
            int width = _animation.spriteSheet.Width/6;
            int height = _animation.spriteSheet.Height/3;
            _animation.AddAnimationC("appearing", width, height, 3, 4, Animation.LoopType.FixedLastFrame, width*3, 0, 0,
                                     0, SetVisibleAnimation);
            _animation.AddAnimationC("visible", width, height, 6, 4, Animation.LoopType.InfiniteLoop, 0, height, 0, 0);
            _animation.AddAnimationC("dissapering", width, height, 3, 4, Animation.LoopType.FixedLastFrame, 0, height*2,
                                     0, 0, SetInvisibleAnimation);
            _animation.AddAnimationC("invisible", width, height, 1, 32, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0);

            _animation.SetAnimation("invisible", false);
        }

        void SetVisibleAnimation()
        {
            _animation.SetAnimation("visible", false);
            // Defers the random time offset to the next Update, after the new animation is active.
            _setRandomAnimationTime = true;
        }

        void SetInvisibleAnimation()
        {
            _animation.SetAnimation("invisible", false);
        }

        /// <summary>
        /// Empty on purpose, so the bounds set from the constructor's area never move.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
        }

        public void Enable(bool value)
        {
            _enabled = value;
            _animation.SetAnimation(value ? "appearing" : "dissapering", false);
        }

        public override void Update(GameTime gameTime)
        {
            _animation.Update();
            if (_setRandomAnimationTime)
            {
                // Starts the visible loop at a random point in its duration, so targets turned on
                // together don't animate in step.
                _animation.timeCounter = RNG.NextInt(0, _animation.currentAnimation.animationDuration);
                _setRandomAnimationTime = false;
            }
            // Closes 8% of the gap each update. Enabling from 0 gives about 0.064 after one update
            // and 0.123 after two.
            _lightIntensity = MathHelper.Lerp(_lightIntensity, _enabled ? 0.8f : 0, 0.08f);

            UpdateLight();
            base.Update(gameTime);
        }

        public override bool Enabled()
        {
            return _enabled;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Drawn centered horizontally on the bottom edge of the area.
            _animation.DrawCentered(spriteBatch, new Vector2(collisionBounds.Center.X, collisionBounds.Bottom));
            if (HeroGame.DrawDebug)
                collisionBounds.DrawRectangle(spriteBatch, _enabled ? Color.Green : Color.Red);

            base.Draw(spriteBatch);
        }

        #region ILightSource Members

        public Light GetLight()
        {
            light.AutoControlEnabled = true;
            // The later assignment leaves Enabled true on return. UpdateLight sets it from the
            // intensity on each update while lighting is on.
            light.Enabled = _lightIntensity > 0;
            light.OverrideDisabledWhenDistant = true;
            light.Color = new Color(150, 60, 150);
            light.Intensity = _lightIntensity;
            // Gives a light scale of 200 on each axis.
            light.Scale = new Vector2(40)*5;
            light.Enabled = true;
            light.Position = Position;
            light.ShadowType = Sandbox.Self.shadowtype;
            light.Radius = 36;
            light.AutoControlEnabled = true;
            return light;
        }

        public void UpdateLight()
        {
            // With lighting off, the light keeps whatever values it last had.
            if (!Sandbox.Self.EnableLighting) return;
            light.Enabled = _lightIntensity > 0;
            light.Intensity = _lightIntensity;
            light.Position = Position;
        }

        #endregion
    }
}
