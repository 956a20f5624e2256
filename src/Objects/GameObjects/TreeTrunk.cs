/*
 * A trunk that falls over once triggered. It swaps to its broken texture, waits 60 updates and
 * jitters horizontally for the next 300. It then rotates with a quartic ease-in over the following
 * 300, and on step 600 it shakes the screen and vibrates the controller.
 */
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class TreeTrunk : Object2D
    {
        private Rectangle area;
        private bool triggered;
        public TreeTrunk(Rectangle area) : base(Loader.LoadTexture("Levels/2/Objects/trunk", Loader.ContentGroup.LEVEL))
        {
            this.spriteLayer = 1;
            lowPriority = true;
            this.area = area;
            ignoresCollision = true;
            // pivotX is a field initializer, so it already holds 0.8 when this body runs.
            // Initialize places Position at the matching point on the area's bottom edge, so the
            // trunk pivots there.
            setOrigin(pivotX, 1);
        }

        private float pivotX = 0.8f;
        public override void Initialize()
        {
            Position = new Vector2(area.Left + (area.Width * pivotX), area.Bottom);
            base.Initialize();
        }

        private int prepCounter;
        private int stepCounter;
        private Vector2 initialPosition;
        public override void Update(GameTime gameTime)
        {
            if (triggered)
            {
                if (prepCounter < 60)
                {
                    prepCounter++;
                }
                else
                {
                    stepCounter++;
                    if (stepCounter <= 60 * 5)
                    {
                        Position.X = initialPosition.X + RNG.NextInt(-1,2);
                    }
                    else if(stepCounter < 60 * 10)
                    {
                       Position.X = initialPosition.X;
                       // QuartEaseIn(t, 0, 100, 300) follows 100 * (t/300)^4. Step 450 (t = 150)
                       // gives 6.25, and the last rotating step, 599, gives about 98.7.
                       Rotation = (float)Tween.QuartEaseIn(stepCounter - 60 * 5, 0, 100, 60 * 5);
                    }

                    if(stepCounter == 60*10)
                    {
                        GorillaBoss.ShakeScreen(60 * 9, 5, 20);
                        Controller.VibrateController(40, 40);
                    }
                }
            }
            base.Update(gameTime);
        }
        public override void CalculateCollisionBounds()
        {
        }
        public override void Trigger()
        {
            base.Trigger();
            this.texture = Loader.LoadTexture("Levels/2/Objects/trunk_broken", Loader.ContentGroup.LEVEL);
            setOrigin(pivotX, 1);
            CalculateSource();
            Position.Y += 7;
            triggered = true;
            // initialPosition is captured after the 7-pixel drop, so both the jitter and the
            // rotation phase centre on the shifted position.
            initialPosition = Position;
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}
