/*
 * Starts the named cutscene with this area when the hero enters it, then removes itself by setting
 * kill directly rather than through the base handler.
 */
namespace MelneTia.Objects.Events;
using MelneTia.Engine.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

class CutsceneCheck : EventTrigger
{
    string eventName;
    public Rectangle area;
    public CutsceneCheck(Rectangle area, string eventName) : base(area)
    {
        this.eventName = eventName;
        this.area = area;
    }

    protected override void OnTriggerEvent()
    {
        CutSceneManager.TriggerCutscene(eventName, area);
        kill = true;
    }
}
