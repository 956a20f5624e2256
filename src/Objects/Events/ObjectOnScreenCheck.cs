/*
 * Sets a switch to whether a named object's bounds overlap the camera bounds, and to false once
 * that object is flagged killed. The target is resolved by name in Initialize, so Initialize must
 * run before Update.
 */
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.Events
{
    class ObjectOnScreenCheck : Object2D
    {
        private Switch switchy;
        private Object2D targetObject;
        private string objName;
        private Rectangle area;

        public ObjectOnScreenCheck(string targetSwitch, string objName, Rectangle area)
            : base (null)
        {
            switchy = SwitchManager.local.GetSwitch(targetSwitch);
            this.objName = objName;
            collidesWithSolid = false;
            ignoresCollision = true;
            collisionBounds = area;
            this.area = area;
        }

        public override void Initialize()
        {
            targetObject = Scenes.Sandbox.Self.GetObjectByName<Object2D>(objName);

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // The configured rectangle is restored before anything else, on every Update.
            collisionBounds = area;

            // The switch is rewritten every Update, so it follows the target in and out of view.
            if (!targetObject.kill)
            {
                switchy.value = targetObject.collisionBounds.Intersects(Scenes.Sandbox.Self.camera.GetCameraBounds());
            }
            else
            {
                switchy.value = false;
            }

            base.Update(gameTime);
        }
    }
}
