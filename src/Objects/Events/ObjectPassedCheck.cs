/*
 * Sets a switch to whether the hero's X is more than 32 beyond a named object's X. For example, an
 * object at 1000 needs the hero above 1032.
 */
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.Events
{
    class ObjectPassedCheck : Object2D
    {
        private Switch switchy;
        private Object2D targetObject;
        private string objName;

        public ObjectPassedCheck(string targetSwitch, string objName)
            : base (null)
        {
            switchy = SwitchManager.local.GetSwitch(targetSwitch);
            this.objName = objName;
        }

        public override void Initialize()
        {
            targetObject = Scenes.Sandbox.Self.GetObjectByName<Object2D>(objName);

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // Once the object is flagged killed, the switch is no longer written and keeps its
            // last value.
            if (!targetObject.kill)
            {
                switchy.value = Scenes.Sandbox.Self.hero.Position.X > targetObject.Position.X + 32;
            }
            
            base.Update(gameTime);
        }
    }
}
