/*
 * Acts as a pressure plate: while any dynamic object touches it, it sinks up to 8 units and, once
 * fully down, turns its target switch on. After contact ends it stays down for a while, rises back
 * and then turns the switch off. OnCollide refreshes a short contact window that Update reads and
 * counts down each update, and dropTimer carries both the sink animation and the hold time.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class DropButton : Object2D
    {
        Switch trigger;
        int dropTimer = 0;
        /// <summary>
        /// Contact counts as held while this is positive; OnCollide sets it to 10 and Update
        /// decrements it, so contact lasts about 10 updates past the last collision.
        /// </summary>
        int collideTimer = 0;
        int timerDuration = 0;
        Vector2 initialPosition;

        public DropButton(string targetSwitch, int timerDuration, Vector2 initialPosition, bool altVersion)
            : base(Loader.LoadTexture("Objects/pyr_button" + (altVersion ? "2" : ""), Loader.ContentGroup.LEVEL))
        {
            trigger = SwitchManager.local.GetSwitch(targetSwitch);
            this.timerDuration = timerDuration;

            
            isSolid = true;
            collidesWithSolid = false;
            Position = this.initialPosition = initialPosition;
            setOrigin(0, 0);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // falling mechanism
            if (collideTimer > 0)
            {
                if (dropTimer < 60)
                {
                    dropTimer++;
                    Position.Y = initialPosition.Y + (float)Tween.ExpoEaseIn(dropTimer, 0, 8f, 60);
                }
                else
                {
                    // Jumping to timerDuration turns the counter into a hold time: with 180, the
                    // release branch counts down 120 updates with the button still fully down,
                    // then replays the last 60 steps of the tween to raise it.
                    dropTimer = timerDuration;
                    trigger.value = true;
                }
            }
            else
            {
                if (dropTimer > 0)
                {
                    dropTimer--;

                    if (dropTimer <= 60 && dropTimer >= 0)
                    {
                        Position.Y = initialPosition.Y + (float)Tween.ExpoEaseIn(dropTimer, 0, 8f, 60);
                    }
                }
                else
                {
                    // Only reached once the counter is back at zero, so the switch stays on
                    // through the whole hold and rise.
                    trigger.value = false;
                }
            }


            collideTimer--;
        }

        public override void OnCollide(Object2D otherObject)
        {
            base.OnCollide(otherObject);

            if (otherObject is DynamicObject)
            {
                collideTimer = 10;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            spriteBatch.DrawRectangle(collisionBounds, Color.Azure);
        }
    }
}
