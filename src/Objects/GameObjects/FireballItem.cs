/*
 * A collectible with a looping three-frame animation and an orange-red glow. It can be picked up
 * only while the local switch "fireballObtainable" is true. The base texture is null, so Item
 * draws just the glow and this class draws the animation centred on top of it. Update copies
 * Item's fading alpha into the animation after base.Update.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using static MelneTia.Save;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class FireballItem : Item
    {
        public Animation animation;
        private Switch fireballObtainable;

        public FireballItem(string globalSwitch, Vector2 position) : base(null, globalSwitch, position)
        {
            animation = new Animation(Loader.LoadTexture("Hud/ItemIcons/Fireball", Loader.ContentGroup.LEVEL));
            // Each frame is 23x23, matching the collision box below.
            this.animation.AddAnimationC("idle", 23, 23, 3, 6, Animation.LoopType.InfiniteLoop);
            this.animation.SetAnimation("idle", false);
            this.glowColor = Color.OrangeRed;

            fireballObtainable = (SwitchManager.local.GetSwitch("fireballObtainable"));

           
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 23, 23).CenterOnTopLeft();
        }

        public override void OnCollide(Object2D otherObject)
        {
            // While the switch is false every collision is ignored, so the hero cannot start
            // collecting it.
            if (fireballObtainable.value)
                base.OnCollide(otherObject);
            
        }

        public override void Update(GameTime gameTime)
        {
            animation.Update();
            base.Update(gameTime);
            // Alpha is copied after base.Update so the sprite fades in step with the glow.
            animation.alpha = this.alpha;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            animation.DrawCentered(spriteBatch, Position + drawOffset);
        }

    }
}
