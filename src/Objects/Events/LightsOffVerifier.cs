/*
 * Sets a result switch on each Update where a group of switches, after at least one of them has
 * been seen on, are all off. Until any switch is seen on, it only watches. Once one has been, it
 * checks every switch on each later Update.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.Events
{
    class LightsOffVerifier : Object2D
    {
        private List<Switch> switches;
        private Switch resultSwitch;
        /// <summary>
        /// Latched true once any condition switch is seen on; this class never resets it.
        /// </summary>
        private bool UmaLigouNoPassado;
        private int counter;
        public LightsOffVerifier(string conditionSwitches, string resultSwitch)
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
            bool todasDesligadas = true;

            // Cleared first each Update, so the result is true only while every switch stays off.
            resultSwitch.value = false;

            if (!UmaLigouNoPassado)
            {
                // The Update that latches does not test for all-off; that starts on the next
                // Update. With an empty list nothing latches, and the result stays false.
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
                    todasDesligadas = todasDesligadas && s.value == false;
                }

                if (todasDesligadas)
                {
                    resultSwitch.value = true;
                }
            }
            

            base.Update(gameTime);
        }
    }
}
