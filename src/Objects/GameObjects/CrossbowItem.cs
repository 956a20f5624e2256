/*
 * A collectible with a one-frame idle animation and an orange-red glow. The base texture is null,
 * so Item draws only the glow, and this class draws the animation centred over it. OnCollide is
 * not overridden, so Item's hero pickup applies without any switch check.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using static MelneTia.Save;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class CrossbowItem : Item
    {
        Animation animation;
        private Switch crossbowObtainable;

        public  CrossbowItem(string globalSwitch, Vector2 position) : base(null, globalSwitch, position)
        {
            animation = new Animation(Loader.LoadTexture("Hud/ItemIcons/crossbowmerang", Loader.ContentGroup.LEVEL));
            this.animation.AddAnimationC("idle", 32, 35, 1, 6, Animation.LoopType.FixedLastFrame);
            this.animation.SetAnimation("idle", false);
            this.glowColor = Color.OrangeRed;
        }

        public override void CalculateCollisionBounds()
        {
            // This is a 23x23 box at Position passed through CenterOnTopLeft, matching the centred
            // sprite drawn below.
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 23, 23).CenterOnTopLeft();
        }

        public override void Update(GameTime gameTime)
        {
            animation.Update();
            base.Update(gameTime);
            // Alpha is copied after base.Update so the sprite uses the fade value Item just
            // advanced.
            animation.alpha = this.alpha;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The glow is drawn first so it sits beneath the sprite.
            base.Draw(spriteBatch);
            animation.DrawCentered(spriteBatch, Position + drawOffset);
        }

    }
}
