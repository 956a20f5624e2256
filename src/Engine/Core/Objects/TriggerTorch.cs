/*
 * Makes a torch that copies a named switch every frame: it swaps between lit and unlit sprite
 * animations and drives a Penumbra point light. The constructor resolves the switch once and
 * registers four animations. For each state, a one-frame transition animation hands off to a
 * looping variant when it finishes. Update advances the animation, steps a flicker counter, copies
 * the switch value into isLit and then refreshes the light. GetLight fills in every light
 * property. UpdateLight refreshes only intensity, scale and position, and does nothing while
 * lighting is disabled.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;

namespace MelneTia.Engine.Core.Objects
{
    class TriggerTorch : Object2D, ILightSource
    {
        /// <summary>
        /// One light instance is reused for the object's lifetime; GetLight and UpdateLight change
        /// it in place.
        /// </summary>
        private PointLight light = new PointLight();
        private float intensity;
        private float radius;

        private bool _isLit = false;
        /// <summary>
        /// The setter changes animation only on a real transition, so Update can assign the same
        /// value every frame without restarting the transition animation.
        /// </summary>
        private bool isLit {
            get { return _isLit; }
            set
            {
                if (_isLit != value)
                {
                    _isLit = value;

                    animation.SetAnimation((value ? "lit" : "unlit"), false);
                }
            }
        }

        private float counter = 0;
        private Animation animation;

        private Switch targetSwitch;

        /// <summary>
        /// The switch is resolved once here, and Update reads targetSwitch.value on every frame.
        /// </summary>
        public TriggerTorch(float intensity, float radius, string triggerSwitch) :base(null)
        {
            this.intensity = intensity;
            this.radius = radius;

            this.targetSwitch = SwitchManager.local.GetSwitch(triggerSwitch);

            this.lowPriority = true;
            this.collidesWithSolid = false;

            this.animation = new Animation(Loader.LoadTexture("Objects/timed_torch", Loader.ContentGroup.LEVEL));
            
            // The transition is one frame from row Y 128; FixedLastFrame lets onFinishAnimation
            // fire and hand off to the looping four-frame "unlit2".
            this.animation.AddAnimationC("unlit", 32, 32, 1, 6, Animation.LoopType.FixedLastFrame, frameCoordY: 128, onFinishAnimation: delegate 
            {
                this.animation.SetAnimation("unlit2", false);
                return;
            });

            this.animation.AddAnimationC("unlit2", 32, 32, 4, 6, Animation.LoopType.InfiniteLoop);
            
            this.animation.AddAnimationC("lit", 32, 32, 1, 6, Animation.LoopType.FixedLastFrame, frameCoordY: 128, onFinishAnimation: delegate
            {
                this.animation.SetAnimation("lit2", false);
                return;
            });

            this.animation.AddAnimationC("lit2", 32, 32, 4, 6, Animation.LoopType.InfiniteLoop, frameCoordY: 160);

            // The torch starts directly in the unlit loop; _isLit is already false, so the isLit
            // assignment below leaves this animation alone.
            this.animation.SetAnimation("unlit2", false);

            this.ignoresCollision = true;
            this.collidesWithSolid = false;
            this.ignoreCollisionWith.Add(typeof(Coin));
            this.isLit = false;
        }

        public override void CalculateCollisionBounds()
        {
            this.collisionBounds = new Rectangle(this.Position.intX(), this.Position.intY(), 32, 32);
        }

        public override void Update(GameTime gameTime)
        {
            this.animation.Update();

            // The counter feeds the sine flicker; at 0.05 per update it wraps to zero after 600
            // updates.
            counter += 0.05f;
            counter %= 30f;

            // The switch is copied before UpdateLight so that the scale reflects this frame's
            // state.
            this.isLit = targetSwitch.value;
            this.UpdateLight();

            base.Update(gameTime);

        }

        #region LightSource
        public Penumbra.Light GetLight()
        {
            light.Color = new Color(255, 148, 190);
            // Intensity wobbles by ±0.05 around the configured value; an intensity of 1 ranges
            // from 0.95 to 1.05.
            light.Intensity = (this.intensity + (float)(Math.Sin(counter) * 0.05f)) * 1f;
            // An unlit torch keeps a faint glow: a radius of 100 gives a scale of 200 when lit and
            // 15 when unlit.
            light.SetScale = this.radius * (isLit ? 1f : 0.075f) * 2;
            light.Enabled = true;
            // The centre comes from the 32x32 collision box, so it lands at Position plus (16,16)
            // once the bounds are computed.
            light.Position = collisionBounds.Center.ToVector2();
            light.ShadowType = Sandbox.Self.shadowtype;

            return light;
        }

        public void UpdateLight()
        {
            if (!Sandbox.Self.EnableLighting)
                return;

            light.Intensity = (this.intensity + (float)(Math.Sin(counter) * 0.05f)) * 1f;
            light.SetScale = this.radius * (isLit ? 1f : 0.075f) * 2;
            light.Position = collisionBounds.Center.ToVector2();
        }

        #endregion
        public override void Draw(SpriteBatch spriteBatch)
        {
            this.animation.Draw(spriteBatch, this.Position);
        }
    }
}
