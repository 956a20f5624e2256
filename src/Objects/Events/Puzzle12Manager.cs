/*
 * Tracks progress on a three-furnace puzzle in named switches. Each Update counts how many of
 * three given switches are on and sets Activated1/2/3Fornalha at counts 1, 2 and 3. The first time
 * counts 1 and 2 are reached, it also copies isNearPonte into firstActivatedIsOnPonte and
 * secondActivatedIsOnPonte. Separately, it watches FireMachines found by name, setting
 * SeenOneFornalha and SeenTwoFornalha as they come on screen. No switch is set back to false here.
 */
using System.Linq;
using System.Collections.Generic;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.Events
{
    class Puzzle12Manager : Object2D
    {
        private List<Switch> switchFornalhas;
        string targetName;
        private List<FireMachine> listaFornalhas;
        private Enemy obj;
        
        Switch Activated1FornhalhaSwitch;
        Switch Activated2FornhalhaSwitch;
        Switch Activated3FornhalhaSwitch;

        Switch SeenOneFornalha;
        Switch SeenTwoFornalha;

        Switch firstSeenIsOnPonte;
        Switch firstActivatedIsOnPonte;
        Switch secondActivatedIsOnPonte;
        Switch isNearPonte;

        bool justActivatedFirst = false;
        bool justActivatedSecond = false;

        public Puzzle12Manager(Rectangle rect, string fornalhasName, string fornalha1Switch, string fornalha2Switch, string fornalha3Switch)
            : base(null)
        {
            switchFornalhas = new List<Switch>();
            listaFornalhas = new List<FireMachine>();
            switchFornalhas.Add(SwitchManager.local.GetSwitch(fornalha1Switch));
            switchFornalhas.Add(SwitchManager.local.GetSwitch(fornalha2Switch));
            switchFornalhas.Add(SwitchManager.local.GetSwitch(fornalha3Switch));

            // Looked up in the constructor, so only FireMachines already in Sandbox at that point
            // are found; this replaces the empty list made above.
            listaFornalhas = Sandbox.Self.GetObjectsByName<FireMachine>(fornalhasName).ToList();
            collisionBounds = rect;

            Activated1FornhalhaSwitch = SwitchManager.local.GetSwitch("Activated1Fornalha");
            Activated2FornhalhaSwitch = SwitchManager.local.GetSwitch("Activated2Fornalha");
            Activated3FornhalhaSwitch = SwitchManager.local.GetSwitch("Activated3Fornalha");

            SeenOneFornalha = SwitchManager.local.GetSwitch("SeenOneFornalha");
            SeenTwoFornalha = SwitchManager.local.GetSwitch("SeenTwoFornalha");

            firstSeenIsOnPonte = SwitchManager.local.GetSwitch("firstSeenIsOnPonte");
            firstActivatedIsOnPonte = SwitchManager.local.GetSwitch("firstActivatedIsOnPonte");
            secondActivatedIsOnPonte = SwitchManager.local.GetSwitch("secondActivatedIsOnPonte");
            isNearPonte = SwitchManager.local.GetSwitch("isNearPonte");

            collidesWithSolid = false;
        }

        public override void Initialize()
        {
            obj = Sandbox.Self.GetObjectByName<Enemy>(targetName);
        }


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            int counter = 0;
            // The constructor adds exactly three switches, so the count ranges from 0 to 3.
            for (int i = 0; i < switchFornalhas.Count(); i++)
            {
                if (switchFornalhas[i].value == true)
                {
                    counter++;
                }
            }
            // Thresholds are cumulative: with 2 switches on, both Activated1 and Activated2 are
            // set.
            if (counter >= 1)
            {
                Activated1FornhalhaSwitch.value = true;
                // The flag makes the isNearPonte snapshot happen only once, on the first Update
                // with a count of 1 or more; later changes to isNearPonte are ignored.
                if (!justActivatedFirst)
                {
                    justActivatedFirst = true;
                    firstActivatedIsOnPonte.value = isNearPonte.value;
                }
            }
            if (counter >= 2)
            {
                Activated2FornhalhaSwitch.value = true;
                if (!justActivatedSecond)
                {
                    justActivatedSecond = true;
                    secondActivatedIsOnPonte.value = isNearPonte.value;
                }
            }
            if (counter >= 3)
            {
                Activated3FornhalhaSwitch.value = true;
            }


            // The list shrinks as machines are seen. With 3 left, a visible one is the first
            // sighting; with 2 left, it is the second. With 1 left, nothing is set.
            for(int i = 0; i < listaFornalhas.Count(); i++)
            {
                if (listaFornalhas[i].onScreen)
                {
                    if (listaFornalhas.Count() == 3)
                    {
                        SeenOneFornalha.value = true;
                        // Stores the inverse of the first seen machine's Subsolo flag.
                        firstSeenIsOnPonte.value = !listaFornalhas[i].Subsolo;
                        listaFornalhas.RemoveAt(i);
                        
                    }
                    else if (listaFornalhas.Count() == 2)
                    {
                        SeenTwoFornalha.value = true;
                        listaFornalhas.RemoveAt(i);
                    }
                }
            }

        }

        public override void CalculateCollisionBounds() { }
    }
}
