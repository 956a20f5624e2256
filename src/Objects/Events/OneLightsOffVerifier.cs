/*
 * Turns a result switch on once any switch in a group has been seen on and, after that, at least
 * one of them is off. Unlike LightsOffVerifier, this class never sets the result back to false.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.Events
{
    class OneLightsOffVerifier : Object2D
    {
        private List<Switch> switches;
        private Switch resultSwitch;
        private bool UmaLigouNoPassado;
        private int counter;
        public OneLightsOffVerifier(string conditionSwitches, string resultSwitch)
            : base(null)
        {
            switches = SwitchManager.local.GetSwitches(conditionSwitches);
            this.resultSwitch = SwitchManager.local.GetSwitch(resultSwitch);
            counter = 0;
            collidesWithSolid = false;
            ignoresCollision = true;
        }

        public override void Initialize()
        {
        }

        public override void Update(GameTime gameTime)
        {
            // The Update that first sees a switch on only latches; the off check starts on the
            // next Update.
            if (!UmaLigouNoPassado)
            {
                foreach (Switch s in switches)
                {
                    if (s.value == true)
                    {
                        UmaLigouNoPassado = true;
                    }
                }
            }
            else
            {
                foreach (Switch s in switches)
                {
                    // For example, with A on and B and C off, the first Update latches and the
                    // next one sets the result, because B is off.
                    if (s.value == false)
                    {
                        resultSwitch.value = true;
                    }
                }
            }
            

            base.Update(gameTime);
        }
    }
}
