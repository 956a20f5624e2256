/*
 * Base class for area triggers: its collision box is the given rectangle, and a collision with a
 * Hero not named hero2 calls OnTriggerEvent. The base OnTriggerEvent removes one-shot triggers and
 * sets an optional local switch to value, so subclasses call it to keep those rules.
 */
namespace MelneTia.Objects.Events;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

class EventTrigger : Object2D
{
    protected Rectangle collisionArea;
    protected bool repeatable;
    protected string onFinishTrigger;
    protected bool value;

    public EventTrigger(Rectangle areaRect, bool repeatable = false, string onFinishTrigger = "", bool value = true) : base(null)
    {
        this.value = value;
        collisionArea = areaRect;
        this.repeatable = repeatable;
        this.onFinishTrigger = onFinishTrigger;
        collidesWithSolid = false;
    }

    public override void CalculateCollisionBounds()
    {
        collisionBounds = collisionArea;
    }

    public override void OnCollide(Object2D otherObject)
    {
        // Objects named hero2 never fire a trigger through this path.
        if ((otherObject is Hero) && (otherObject.name != "hero2"))
        {
            OnTriggerEvent();
        }
    }
    public override void Update(GameTime gameTime)
    {
        base.Update(gameTime);
    }
    protected virtual void OnTriggerEvent()
    {
        if (!repeatable)
        {
            kill = true;
        }
        if (onFinishTrigger != "")
        {
            SwitchManager.local.SetSwitch(onFinishTrigger, value);
        }
    }
}
