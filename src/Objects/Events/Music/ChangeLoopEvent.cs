/*
 * Defines a trigger over a rectangle that, at construction, stores its loop start, loop end and
 * transition time as unsigned values. A negative argument wraps to a large unsigned number.
 * Triggering it runs only the base trigger behavior.
 */
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.Events.Music
{
    class ChangeLoopEvent : EventTrigger
    {
        uint start;
        uint end;
        uint transitionTime;

        public ChangeLoopEvent(Rectangle areaRect, int start, int end, int transitionTime) : base(areaRect, false, "", true)
        {
            this.start = (uint)start;
            this.end = (uint)end;
            this.transitionTime = (uint)transitionTime;
        }

        protected override void OnTriggerEvent()
        {
            base.OnTriggerEvent();
        }
    }
}
