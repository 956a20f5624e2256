/*
 * Short-lived parry effects that keep updating while time is paused, through ITimePauseIgnorer.
 * The parry particle flies out along an angle, loses speed on each update, plays its eight frames
 * once and kills itself on the last one. The second effect shows one frame in black, switches to a
 * teal tint, then hides and kills itself once its countdown runs out.
 */
#region

using System;
using MelneTia.Core;
using MelneTia.Objects.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace MelneTia.Objects
{
    internal class WifiParryParticle : AnimatedObject, ITimePauseIgnorer
    {
        private Vector2 _velocity;

        public WifiParryParticle(Vector2 position, float radiansAngle, float velocity, float scale)
            : base(Loader.LoadTexture("Particles/parryParticle"))
        {
            collidesWithSolid = false;
            isSolid = false;
            ignoresCollision = true;

            int width = animation.spriteSheet.Width/8;
            int height = animation.spriteSheet.Height;
            animation.AddAnimationC("idle", width, height, 8, 3, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0,
                                    KillObject);
            animation.SetAnimation("idle", false);
            animation.Scales = scale;
            animation.origin = new Vector2(width/2, height/2);
            animation.drawColor = new Color(90, 234, 197);
            Position = position;
            animation.rotation = -radiansAngle;

            // Sine and cosine give a unit vector. An angle of 0 points along +Y, and π/2 points
            // along +X. The sprite is rotated by the negated angle.
            _velocity = new Vector2((float) Math.Sin(radiansAngle), (float) Math.Cos(radiansAngle));
            // The speed scales with both arguments. For example, velocity 2 and scale 1 give 5 per
            // update.
            _velocity *= velocity*scale*2.5f;
        }

        private void KillObject()
        {
            kill = true;
        }

        public override void Update(GameTime gameTime)
        {
            Position += _velocity;
            // Removes 8% of the speed each update, for example 5 → 4.6 → 4.23.
            _velocity = Vector2.Lerp(_velocity, Vector2.Zero, 0.08f);
            base.Update(gameTime);
        }

        #region ITimePauseIgnorer Members

        public void TimePausedUpdate(GameTime gameTime)
        {
            // During a pause it runs the same Update as in normal time.
            Update(gameTime);
        }

        #endregion
    }

    internal class WifiZaWarudoParticle : AnimatedObject, ITimePauseIgnorer
    {
        /// <summary>
        /// Counts down once per update, whether or not time is paused.
        /// </summary>
        private int counter;

        public WifiZaWarudoParticle(Vector2 position, float scale)
            : base(Loader.LoadTexture("Particles/parryParticle"))
        {
            collidesWithSolid = false;
            isSolid = false;
            ignoresCollision = true;
            counter = 6;
            int width = animation.spriteSheet.Width/8;
            int height = animation.spriteSheet.Height;
            animation.AddAnimationC("idle", width, height, new[] {0}, 3, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0);
            animation.SetAnimation("idle", false);
            animation.Scales = 2.25f;
            animation.drawColor = Color.Black;
            Position = position;
        }

        private void KillObject()
        {
            kill = true;
        }

        private void White()
        {
            animation.drawColor = Color.White;
            animation.SetAnimation("idle2", false);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // In normal time the base update runs and then the countdown. During a pause only the
            // countdown runs.
            TimePausedUpdate(gameTime);
        }

        #region ITimePauseIgnorer Members

        public void TimePausedUpdate(GameTime gameTime)
        {
            // Starting at 6, the fourth call brings it to 2 and the tint turns teal, and the
            // seventh call brings it to -1 and the particle is removed and hidden.
            counter--;
            if (counter < 3)
            {
                animation.drawColor = new Color(90, 234, 197);
            }
            if (counter < 0)
            {
                kill = true;
                animation.alpha = 0;
                animation.visible = false;
            }
        }

        #endregion

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}
