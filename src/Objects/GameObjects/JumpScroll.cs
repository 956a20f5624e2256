/*
 * A double-jump pickup. Its OnCollect handler sets the save's hasDoubleJump flag and enables
 * double jump on the current hero. Its texture is a two-frame strip and is also passed to Item,
 * which centres the origin. Draw is overridden to draw only the animation, so neither Item's glow
 * nor the base sprite is drawn.
 */
using MelneTia.Core;
using static MelneTia.Save;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MelneTia.Objects.GameObjects
{
    class JumpScroll: Item
    {
        float overlayAlpha = 0;
        float sinCounter = 0;
        Animation animation;
       

        public JumpScroll(String switchy, Vector2 pos) : base(Loader.LoadTexture("Hud/ItemIcons/jumpScroll", Loader.ContentGroup.LEVEL), switchy, pos)
        {
            // Plain assignment replaces whatever OnCollect held before, rather than appending to
            // it.
            OnCollect = OnCollectMethod;
            animation = new Animation(texture);

            // Each of the two frames is half the texture width.
            this.animation.AddAnimationC("idle", this.texture.Width/2, this.texture.Height, 2, 8, Animation.LoopType.InfiniteLoop);
            this.animation.SetAnimation("idle", false);
            this.glowColor = Color.LightBlue;
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 25, 30).CenterOnTopLeft();
        }

        public override void Update(GameTime gameTime)
        {
            animation.Update();

            base.Update(gameTime);
            // Alpha is copied after base.Update so the sprite fades in with Item's timing.
            animation.alpha = this.alpha;
                
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // base.Draw is not called, so only the animation is drawn here.
            animation.DrawCentered(spriteBatch, Position + drawOffset);
        }

        private void OnCollectMethod()
        {
            // Both flags are set: the save keeps the ability, and the current hero can use it
            // right away.
            StageSave.saveInfo.hasDoubleJump = true;
            Sandbox.Self.hero.isDoubleJumpAvaible = true;
        }
    }
}
