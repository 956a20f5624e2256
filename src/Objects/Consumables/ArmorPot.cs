/*
 * Defense potion sold for 120. Consuming it appends a new ArmorBuff to the hero's buff list, which
 * halves damage taken while the buff lasts.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Objects.Consumables.Buffs;
using MelneTia.Engine.Core.Particles;
using System.Runtime.Serialization;
using MelneTia.Scenes;

namespace MelneTia.Objects.Consumables
{
    [Serializable]
    [DataContract]
    class ArmorPot : Consumable
    {

        public ArmorPot() : base() { }

        /// <summary>
        /// The implicit base() call runs Init first, so the copied name and price overwrite the
        /// defaults.
        /// </summary>
        public ArmorPot(Consumable consumable)
        {
            name = consumable.name;
            price = consumable.price;
        }

        public override void Init()
        {
            name = "Poção de Defesa";
            price = 120;
        }


        public override void OnConsume()
        {
            Sandbox.Self.hero.buffList.Add(new ArmorBuff());
        }


    }
}
