/*
 * Keeps a companion switch named "<target>OnTime" true while a target switch holds an expected
 * value and a time budget in milliseconds is not used up. Time counts only while the value
 * matches, and the counter is never reset. The budget is therefore shared across every period in
 * which the value matches.
 */
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Events
{
    class SwitchOnTime : Object2D
    {
        Switch targetSwitch;
        int time;
        Switch isTargetSwitchOnTime;
        bool targetSwitchValue;
        int counter;

        public SwitchOnTime(string targetSwitch, int time, string targetSwitchValue) : base(null)
        {
            this.targetSwitch = SwitchManager.local.GetSwitch(targetSwitch);
            this.isTargetSwitchOnTime = SwitchManager.local.GetSwitch(targetSwitch + "OnTime");
            
            // Accepts only "true" or "false", in any letter case. Any other text throws.
            this.targetSwitchValue = bool.Parse(targetSwitchValue);
            this.time = time;
            collidesWithSolid = false;
            counter = 0;
            ignoresCollision = true;
        }

        public override void Initialize()
        {
        }

        public override void Update(GameTime gameTime)
        {
            // With a budget of 1000 and 16 ms frames, the first 62 matching frames reach 992.
            // Frame 63 is still allowed and pushes the counter to 1008. From then on the companion
            // switch stays false.
            if (targetSwitch.value == targetSwitchValue && counter < time)
            {
                counter += gameTime.ElapsedGameTime.Milliseconds;
                isTargetSwitchOnTime.value = true;
            }
            else
            {
                isTargetSwitchOnTime.value = false;
            }

            base.Update(gameTime);
        }
    }
}
