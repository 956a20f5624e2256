/*
 * A bubble sprite that trails another object. It starts at that object's position and sprite layer
 * and plays "appearing", which hands off to a looping "idle". Disappear switches to
 * "disappearing", and the end of that clip sets kill. Update eases the bubble toward its target on
 * every call instead of snapping it there, so the bubble lags behind fast movement.
 */
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Core;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;

namespace MelneTia.Engine.Core
{
    class BubbleGlichPrision : AnimatedObject
    {
        Object2D _followObject;

        public BubbleGlichPrision(Object2D followObject) : base(Loader.LoadTexture("Levels/10/Objects/bubble-Sheet", Loader.ContentGroup.LEVEL))
        {
            // The sheet is cut into a grid seven frames wide and two frames high; each clip below
            // picks its frames out of that grid.
            int height = animation.spriteSheet.Height / 2;
            int width = animation.spriteSheet.Width/7;
            Position = followObject.Position;
            _followObject = followObject;
            animation.AddAnimationC("appearing", width, height, 4, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, () =>
            {
                animation.SetAnimation("idle", false);
            });
            animation.AddAnimationC("idle", width, height, 5, 4, Animation.LoopType.InfiniteLoop, width * 4);
            animation.AddAnimationC("disappearing", width, height, 5, 6, Animation.LoopType.FixedLastFrame, width * 2, height, 0, 0, () =>
            {
                kill = true;
            });
            animation.SetAnimation("appearing", false);
            this.spriteLayer = followObject.spriteLayer;
        }

        public void Disappear()
        {
            animation.SetAnimation("disappearing", false);
        }

        public override void Update(GameTime gameTime)
        {
            // Each call closes 30% of the remaining gap: a target 100 px away is 70 px away after
            // one update and 49 px after two.
            Position = Vector2.Lerp(Position, _followObject.Position, .3f);
            base.Update(gameTime);
        }

        /// <summary>
        /// Left empty so the bubble computes no collision bounds.
        /// </summary>
        public override void CalculateCollisionBounds() { }
    }
}
