/*
 * Energy potion priced 75. Init registers its sound, and consuming it plays that sound and starts
 * a 1200-update EnergyRegenBuff.
 */
using System;
using MelneTia.Scenes;
using MelneTia.Objects.Consumables.Buffs;
using System.Runtime.Serialization;

namespace MelneTia.Objects.Consumables
{
    [Serializable]
    [DataContract]
    class EnergyPot : Consumable
    {
        public EnergyPot() : base() { }

        public EnergyPot(Consumable consumable)
        {
            name = consumable.name;
            price = consumable.price;
        }

        public override void Init()
        {
            name = "Poção de Energia";
            price = 75;

            SoundManager.CreateSound("EnergyPot", "Content/Sound/All/energy_pot.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }
        

        public override void OnConsume()
        {
            // 20 * 60 = 1200 updates at 0.5/60 energy each restores 10 energy over the buff.
            Sandbox.Self.hero.buffList.Add(new EnergyRegenBuff(20 * 60));
            SoundManager.PlaySound("EnergyPot", false, ChannelGroupManager.SceneFX);
        }
    }
}
