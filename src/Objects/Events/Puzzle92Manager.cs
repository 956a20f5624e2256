/*
 * Tracks four light switches. Each update it latches a result switch to true once all four are on.
 * It also sets exactly one of five fixed local switches to say how many lights are on, from none
 * to four. Other objects can therefore react either to the finished puzzle or to the current
 * count. The result switch is never set back to false. The count switches are rewritten every
 * update, so they follow the lights both ways.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MelneTia.Objects.Events
{
    class Puzzle92Manager : Object2D
    {
        private Switch switch1;
        private Switch switch2;
        private Switch switch3;
        private Switch switch4;
        /// <summary>
        /// Latched to true once all four lights are on at the same time.
        /// </summary>
        private Switch result;

        /// <summary>
        /// Fixed local switches that report how many lights are on. After each update exactly one
        /// of them is true.
        /// </summary>
        private Switch count0;
        private Switch count1;
        private Switch count2;
        private Switch count3;
        private Switch count4;

        /// <summary>
        /// Holds the same four switches as switch1 to switch4, in the same order, so they can be
        /// counted in a loop.
        /// </summary>
        private List<Switch> luzes;

        public Puzzle92Manager(Rectangle rect, string glswitch1, string glswitch2, string glswitch3, string glswitch4, string resultSwitch):base(null)
        {
            luzes = new List<Switch>();
            switch1 = SwitchManager.local.GetSwitch(glswitch1);
            switch2 = SwitchManager.local.GetSwitch(glswitch2);
            switch3 = SwitchManager.local.GetSwitch(glswitch3);
            switch4 = SwitchManager.local.GetSwitch(glswitch4);

            luzes.Add(switch1);
            luzes.Add(switch2);
            luzes.Add(switch3);
            luzes.Add(switch4);

            result = SwitchManager.local.GetSwitch(resultSwitch);

            count0 = SwitchManager.local.GetSwitch("nenhumaLuz");
            count1 = SwitchManager.local.GetSwitch("umaLuz");
            count2 = SwitchManager.local.GetSwitch("duasLuzes");
            count3 = SwitchManager.local.GetSwitch("tresLuzes");
            count4 = SwitchManager.local.GetSwitch("quatroLuzes");

            collidesWithSolid = false;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if(switch1.value && switch2.value && switch3.value && switch4.value)
            {
                result.value = true;
            }

            int numOfLights = 0;

            // The list always holds four switches, so the count ranges from 0 to 4 and every value
            // has a case below.
            for (int i = 0; i < luzes.Count; i++)
            {
                if (luzes[i].value)
                {
                    numOfLights ++;
                }
            }

            // For example, with only switch1 and switch3 on the count is 2, so "duasLuzes" becomes
            // true and the other four count switches become false.
            switch(numOfLights)
            {
                case 0:
                    count0.value = true;
                    count1.value = false;
                    count2.value = false;
                    count3.value = false;
                    count4.value = false;
                    break;

                case 1:
                    count0.value = false;
                    count1.value = true;
                    count2.value = false;
                    count3.value = false;
                    count4.value = false;
                    break;

                case 2:
                    count0.value = false;
                    count1.value = false;
                    count2.value = true;
                    count3.value = false;
                    count4.value = false;
                    break;

                case 3:
                    count0.value = false;
                    count1.value = false;
                    count2.value = false;
                    count3.value = true;
                    count4.value = false;
                    break;

                case 4:
                    count0.value = false;
                    count1.value = false;
                    count2.value = false;
                    count3.value = false;
                    count4.value = true;
                    break;

            }
        }
        /// <summary>
        /// Does nothing, so calls to it leave the collision bounds as they are.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
        }
    }
}
