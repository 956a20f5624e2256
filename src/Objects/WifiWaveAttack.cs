/*
 * A floor fire burst that waits, flares for nine frames and then removes itself. The "waiting"
 * animation shows a single frame whose duration is the delay argument, and its end callback starts
 * "flame" and sets the flag that drives the light. While the flame runs, intensity rises on frames
 * 0–3 and falls afterwards. Only while the current frame is Between(1, 3) does touching the hero
 * deal 6 damage, and a hit that lands clears GoblinBoss.CanRecieveAchievement. The collision box
 * is one frame in size, centered on X and raised 10 above the position.
 */
#region

using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;

#endregion

namespace MelneTia.Objects
{
    public class WifiWaveAttack : AnimatedObject, ILightSource
    {
        private Point _size;
        private PointLight light = new PointLight();
        private float _lightIntensity;
        private bool _flameEnabled;

        public WifiWaveAttack(Vector2 position, int delay)
            : base(Loader.LoadTexture("Particles/fire-ground-Sheet"))
        {
            Position = position;
            int width = animation.spriteSheet.Width/9;
            int height = animation.spriteSheet.Height;
            // The sheet holds nine frames in one row. Waiting shows the last column, at x =
            // width*8.
            animation.AddAnimationC("waiting", width, height, 1, delay, Animation.LoopType.FixedLastFrame, width*8, 0,
                                    0, 0, () =>
                                        {
                                            animation.SetAnimation("flame", false);
                                            _flameEnabled = true;
                                        });
            animation.AddAnimationC("flame", width, height, 9, 3, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0,
                                    KillObject);
            animation.SetAnimation("waiting", false);
            // Bottom-center origin, so Position marks the base of the flame.
            animation.origin = new Vector2(width/2, height);
            spriteLayer = 4;
            collidesWithSolid = false;

            // Frame size, kept for CalculateCollisionBounds.
            _size = new Point(width, height);
            _lightIntensity = 0;
        }

        public override void Update(GameTime gameTime)
        {
            // Runs before this update's intensity change, so the light trails the computed value
            // by one update.
            UpdateLight();
            if (_flameEnabled)
            {
                // Each update on frames 0–3 adds 0.08 and each later update removes 0.04. The
                // clamp keeps the value within 0 to 1.
                if (animation.currentFrame <= 3)
                {
                    _lightIntensity += 0.08f;
                }
                else
                {
                    _lightIntensity -= 0.04f;
                }
                _lightIntensity = MathHelper.Clamp(_lightIntensity, 0, 1);
            }

            base.Update(gameTime);
        }

        public void KillObject()
        {
            kill = true;
        }

        public override void CalculateCollisionBounds()
        {
            // For a 32x48 frame at (100, 200), the bounds are (84, 142, 32, 48): centered on X,
            // with the bottom 10 pixels above Position.
            int X = (int) (Position.X - _size.X/2);
            int Y = (int) (Position.Y - _size.Y - 10);
            int width = (int) _size.X;
            int height = (int) _size.Y;

            collisionBounds = new Rectangle(X, Y, width, height);
        }

        public override void OnCollide(Object2D otherObject)
        {
            if ((otherObject is Hero) && animation.currentFrame.Between(1, 3))
            {
                // Hurt returns whether damage was actually taken. Only then does the static flag
                // below change.
                bool wasHurt = ((Hero) otherObject).Hurt(6, collisionBounds, true, false, 1f, "", false, false);
                if (wasHurt)
                {
                    GoblinBoss.CanRecieveAchievement = false;
                }
            }
            base.OnCollide(otherObject);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Debug colors use the same frame window as the damage check in OnCollide.
            if (HeroGame.DrawDebug)
                collisionBounds.DrawRectangle(spriteBatch, animation.currentFrame.Between(1, 3)
                                                               ? Color.PaleVioletRed
                                                               : Color.Cornsilk);
            base.Draw(spriteBatch);
        }

        #region ILightSource Members

        public Light GetLight()
        {
            light.AutoControlEnabled = true;
            // Stays off until the waiting animation's callback has set the flag.
            light.Enabled = _flameEnabled;
            light.Color = new Color(60, 60, 255);
            light.Intensity = _lightIntensity;
            light.Scale = new Vector2(20)*5;
            light.Position = new Vector2(Position.X, Position.Y - 8);
            light.ShadowType = Sandbox.Self.shadowtype;
            light.Radius = 36;
            return light;
        }

        public void UpdateLight()
        {
            light.Enabled = _flameEnabled;
            light.Intensity = _lightIntensity;
            light.Scale = new Vector2(20)*5;
            light.Position = new Vector2(Position.X, Position.Y - 8);
        }

        #endregion
    }
}
