/*
 * Strength potion priced 150. Consuming it adds a new DamageBuff to the hero's buff list, doubling
 * damage dealt while the buff lasts.
 */
using System;
using MelneTia.Scenes;
using MelneTia.Objects.Consumables.Buffs;
using System.Runtime.Serialization;

namespace MelneTia.Objects.Consumables
{
    [Serializable]
    [DataContract]
    class DamagePot : Consumable
    {
        public DamagePot() : base() { }

        /// <summary>
        /// The implicit base() call runs Init first, and the copied values then replace its
        /// defaults.
        /// </summary>
        public DamagePot(Consumable consumable)
        {
            name = consumable.name;
            price = consumable.price;
        }

        public override void Init()
        {
            name = "Poção de Força";
            price = 150;
        }


        public override void OnConsume()
        {
            Sandbox.Self.hero.buffList.Add(new DamageBuff());
            base.OnConsume();
        }
    }
}
