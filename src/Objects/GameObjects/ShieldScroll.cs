/*
 * A scroll pickup that animates two frames and emits a light-blue point light. OnCollide is not
 * overridden, so Item's hero pickup applies with no switch check. UpdateLight runs before
 * base.Update, so the light uses the previous frame's alpha and box and lags the fade by one
 * frame. Item provides the fade-in, bobbing and glow drawn beneath the scroll.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using static MelneTia.Save;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;

namespace MelneTia.Objects.GameObjects
{
    class ShieldScroll : Item, ILightSource
    {
        private Animation animation;
        private Switch potInvisObtanable;
        private PointLight light = new PointLight();

        public ShieldScroll(string globalSwitch, Vector2 position) : base(null, globalSwitch, position)
        {
            Texture2D scroll = Loader.LoadTexture("Levels/3/ScrollEscudo", Loader.ContentGroup.LEVEL);
            animation = new Animation(scroll);

            // The texture holds two side-by-side frames, so each frame is half its width.
            this.animation.AddAnimationC("idle", (scroll.Width / 2), scroll.Height, 2, 8, Animation.LoopType.InfiniteLoop);
            this.animation.SetAnimation("idle", false);
            this.glowColor = Color.LightBlue;
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 25, 30).CenterOnTopLeft();
        }

        public override void Update(GameTime gameTime)
        {
            UpdateLight();
            animation.Update();
            base.Update(gameTime);
            // Alpha is copied after base.Update so the sprite uses this frame's fade value.
            animation.alpha = this.alpha;
            
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            animation.DrawCentered(spriteBatch, Position + drawOffset);
        }

        #region ILightSource
        public Penumbra.Light GetLight()
        {
            light.Color = Color.LightBlue;
            // Intensity follows alpha, from 0 at spawn up to 0.8.
            light.Intensity = 0.8f * alpha;
            // The 25-wide box gives a scale of (25 + 12) * 2 = 74.
            light.SetScale = (collisionBounds.Width + 12) * 2;
            light.Enabled = true;
            // drawOffset.X is added and drawOffset.Y subtracted from the box centre.
            light.Position = new Vector2(collisionBounds.Center.X + drawOffset.X, collisionBounds.Center.Y + -drawOffset.Y);
            light.ShadowType = Sandbox.Self.shadowtype;

            return light;
        }

        public void UpdateLight()
        {
            if (!Sandbox.Self.EnableLighting)
                return;

            light.Intensity = 0.8f * alpha;
            light.SetScale = (collisionBounds.Width + 12) * 2;
            light.Position = new Vector2(collisionBounds.Center.X + drawOffset.X, collisionBounds.Center.Y + -drawOffset.Y);
        }
        #endregion

    }
}
