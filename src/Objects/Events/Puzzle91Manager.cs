/*
 * Watches three furnace switches named in the constructor. Each update it counts how many are on
 * and latches three fixed local switches for "at least one", "at least two" and "all three". The
 * latched switches are only ever set to true, so once reached they stay on even if a furnace is
 * later turned off. For example, with two furnaces lit the first and second switches become true
 * and the third keeps its previous value.
 */
using MelneTia.Objects.Events.Music;
using MelneTia.Objects.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneTia.Objects.Events
{
    class Puzzle91Manager : Object2D
    {
        private List<Switch> switchFornalhas;
        private List<FireMachine> listaFornalhas;

        private Switch ActivatedPrimeiraFornalha;
        private Switch ActivatedSegundaFornalha;
        private Switch ActivatedTerceiraFornalha;

        public Puzzle91Manager(Rectangle rect, string fornalha1Switch, string fornalha2Switch, string fornalha3Switch) : base(null)
        {
            switchFornalhas = new List<Switch>();
            switchFornalhas.Add(SwitchManager.local.GetSwitch(fornalha1Switch));
            switchFornalhas.Add(SwitchManager.local.GetSwitch(fornalha2Switch));
            switchFornalhas.Add(SwitchManager.local.GetSwitch(fornalha3Switch));

            // The area is stored directly as the collision bounds.
            collisionBounds = rect;

            ActivatedPrimeiraFornalha = SwitchManager.local.GetSwitch("ActivatedPrimeiraFornalha");
            ActivatedSegundaFornalha = SwitchManager.local.GetSwitch("ActivatedSegundaFornalha");
            ActivatedTerceiraFornalha = SwitchManager.local.GetSwitch("ActivatedTerceiraFornalha");

            collidesWithSolid = false;
        }

 
        public override void Update(GameTime gameTime)
        {      
            base.Update(gameTime);

            int countFornalhas = 0;

            for(int i = 0; i < switchFornalhas.Count(); i++)
            {
                if(switchFornalhas[i].value)
                {
                    countFornalhas++;
                }
            }

            if(countFornalhas >= 1)
            {
                ActivatedPrimeiraFornalha.value = true;
            }

            if (countFornalhas >= 2)
            {
                ActivatedSegundaFornalha.value = true;
            }

            if (countFornalhas >= 3)
            {
                ActivatedTerceiraFornalha.value = true;
            }
        }

        /// <summary>
        /// Does nothing, so calls to it leave the constructor's rectangle in collisionBounds.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
        }
    }
}
