/*
 * Invisible object with no collisions that sets one result switch on each frame only when every
 * condition switch is on.
 */
namespace MelneTia.Objects.Events;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

class FullSwitchVerifier : Object2D
{
    List<Switch> switches;
    Switch resultSwitch;
    int counter;

    public FullSwitchVerifier(string conditionSwitches, string resultSwitch) : base(null)
    {
        switches = SwitchManager.local.GetSwitches(conditionSwitches);
        this.resultSwitch = SwitchManager.local.GetSwitch(resultSwitch);
        ignoresCollision = true;
        collidesWithSolid = false;
        counter = 0;
    }
    
    public override void Initialize()
    {

    }
    
    public override void Update(GameTime gameTime)
    {
        // Starting true means an empty condition list leaves the result on; any switch that is off
        // clears it for this frame.
        resultSwitch.value = true;
        foreach (Switch sw in switches)
        {
            if (!sw.value)
                resultSwitch.value = false;
        }
        base.Update(gameTime);
    }
}
