/*
 * Ends the demo when the hero enters the area or TriggerOn is called, by setting EndDemo and
 * changingStage on the sandbox after the base trigger handling.
 */
namespace MelneTia.Objects.Events;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;

class EndDemoTrigger : EventTrigger
{
    public EndDemoTrigger(Rectangle area) : base(area)
    {
    }

    public void TriggerOn()
    {
        OnTriggerEvent();
    }

    protected override void OnTriggerEvent()
    {
        base.OnTriggerEvent();
        Sandbox.Self.EndDemo = true;
        Sandbox.Self.changingStage = true;
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
        base.Draw(spriteBatch);
    }
}
