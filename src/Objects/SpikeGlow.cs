/*
 * A sparkle drawn over a spike that plays a short burst, waits a random one to three seconds, then
 * replays at a slightly jittered spot near its base position, spinning as it is drawn. The end
 * callback of "default" switches to "waiting" and arms the timer. Update restarts "default" when
 * the timer reaches zero.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace MelneTia.Objects
{
    class SpikeGlow : Object2D
    {
        public Animation anim;
        int _resetAnimationTimer;
        Vector2 _originalPos;
        bool _isHorizontal;
        public SpikeGlow(Vector2 position, bool isHorizontal, float scale = 1) : base(null)
        {
            anim = new Animation(Loader.LoadTexture("Objects/thorn-spark-sheet", Loader.ContentGroup.LEVEL));
            anim.AddAnimation("default", 21, 21, 5, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, () =>
             {
                 anim.SetAnimation("waiting", false);
                 _resetAnimationTimer = RNG.NextInt(TimeSystem.SECOND, 3 * TimeSystem.SECOND);                 
             });
            anim.AddAnimation("waiting", 2, 2, 5, 6, Animation.LoopType.InfiniteLoop);

            anim.SetAnimation("default", false);

            // Moving 11 pixels right and down puts Position near the center of the 21 by 21 frame,
            // in line with the 11.5 origin.
            position.X += 11;
            position.Y += 11;
            _originalPos = position;
            Position = position;
            _isHorizontal = isHorizontal;

            anim.origin = new Vector2(11.5f, 11.5f);
            anim.Scales = scale;
            spriteLayer = 4;
            anim.currentFrame = RNG.NextInt(0, 5);
            collidesWithSolid = false;
            ignoresCollision = true;
        }

        public override void Update(GameTime gameTime)
        {
            // The timer starts at 0, so the first Update restarts the burst at once. After that
            // the timer runs negative until the callback sets it again.
            if (_resetAnimationTimer-- == 0)
            {
                anim.SetAnimation("default", false);
                Vector2 pos;
                if (_isHorizontal)
                {
                    // Horizontal spikes jitter up to 7 pixels vertically and 3 horizontally, and
                    // vertical spikes the other way round.
                    pos = new Vector2(RNG.NextInt(-3, 3), RNG.NextInt(-7, 7));
                }
                else
                {
                    pos = new Vector2(RNG.NextInt(-7, 7), RNG.NextInt(-3, 3));
                }
                Position = _originalPos + pos;
            }
            anim.Update();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            anim.rotation += 0.1f;
            Rectangle cameraPlusBounds = Scenes.Sandbox.Self.camera.GetCameraBounds();
            
            // Drawing is skipped when the position lies outside the camera view grown by 80 pixels
            // left and right and by 40 above and below.
            cameraPlusBounds.Inflate(80, 40);

            if (!cameraPlusBounds.Contains(Position.ToPoint()))
                return;

            anim.DrawCentered(spriteBatch, Position);
        }
    }
}
