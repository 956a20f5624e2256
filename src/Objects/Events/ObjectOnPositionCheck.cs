/*
 * On each update this sets a named switch to true while a named object's position lies inside a
 * fixed rectangle, and to false otherwise. In debug mode it draws that rectangle in orange.
 */
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Events
{
    class ObjectOnPositionCheck : Object2D
    {
        private Switch trueSwitch;
        private Object2D targetObject;

        public ObjectOnPositionCheck(Rectangle rect, string switchTrue, string objectName)
            : base(null)
        {
            trueSwitch = SwitchManager.local.GetSwitch(switchTrue);
            collisionBounds = rect;
            collidesWithSolid = false;
            ignoresCollision = true;
            // The lookup happens once, so the object must already exist when this is constructed.
            targetObject = Sandbox.Self.GetObjectByName<Object2D>(objectName);
        }

        public override void Update(GameTime gameTime)
        {
            // The position is converted to an integer Point before the containment test.
            if (!collisionBounds.Contains(targetObject.Position.ToPoint()))
            {
                trueSwitch.value = false;
            }
            else
            {
                trueSwitch.value = true;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(collisionBounds, Color.Orange);
            }
        }

        /// <summary>
        /// Does nothing, leaving collisionBounds as the constructor set it.
        /// </summary>
        public override void CalculateCollisionBounds() { }
    }
}
