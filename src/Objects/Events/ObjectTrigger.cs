/*
 * When triggered, calls Trigger on every object named by onFinishTrigger.
 */
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.Events
{
    class ObjectTrigger : EventTrigger
    {
        public ObjectTrigger(Rectangle rect, string targetObject)
            : base (rect, false, targetObject) {}

        protected override void OnTriggerEvent()
        {
            // A killed trigger does nothing. A non-repeatable one flags itself killed before
            // firing, so it fires at most once.
            if (kill)
            {
                return;
            }

            if (!repeatable)
            {
                kill = true;
            }

            foreach (var o in Scenes.Sandbox.Self.GetObjectsByName<Object2D>(onFinishTrigger))
            {
                o.Trigger();
            }
        }
    }
}
