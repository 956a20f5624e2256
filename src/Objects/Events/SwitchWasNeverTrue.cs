/*
 * Creates a companion switch named "<target>NeverOn" and sets it true at construction. Initialize
 * clears it if the target switch is already true at that point. Nothing after initialization
 * checks the target again, so later changes to it are not reflected.
 */
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Events
{
    class SwitchWasNeverTrue : Object2D
    {
        Switch targetSwitch;
        Switch wasTargetSwitchNeverOn;

        public SwitchWasNeverTrue(string targetSwitch) : base(null)
        {
            this.targetSwitch = SwitchManager.local.GetSwitch(targetSwitch);
            this.wasTargetSwitchNeverOn = SwitchManager.local.GetSwitch(targetSwitch + "NeverOn");
            // Set to true on every construction, so any earlier value of the companion switch is
            // overwritten.
            wasTargetSwitchNeverOn.value = true;
            collidesWithSolid = false;
        }

        public override void Initialize()
        {
            if (wasTargetSwitchNeverOn.value && targetSwitch.value)
            {
                wasTargetSwitchNeverOn.value = false;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
