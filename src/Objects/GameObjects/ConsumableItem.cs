/*
 * A potion pickup whose icon and consumable are both chosen by ItemType. The texture path is built
 * from the enum name, so every value needs a matching "Potion_" asset. On collection a new
 * consumable is stored in the first empty of the save's two item slots. OnCollide ignores the hero
 * while both slots are full, so the potion stays in the level.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Objects.Consumables;

namespace MelneTia.Objects.GameObjects
{
    class ConsumableItem : Item
    {
        public enum ItemType { HP_S, HP_M, HP_L, Energy, DEF, DMG };

        ItemType itemType;

        public ConsumableItem(ItemType itemType, Vector2 pos) : base(MelneTia.Loader.LoadTexture("Hud/ItemIcons/Potion_" + (itemType).ToString(), MelneTia.Loader.ContentGroup.LEVEL), "", pos)
        {
            this.itemType = itemType;

            // The handler is appended to Item's OnCollect delegate rather than replacing it.
            OnCollect += new Action(CallOnCollect);
        }

        private void CallOnCollect()
        {
            // The offset is set at collection time; the Energy case nudges it further, to (4,4).
            this.drawOffset = new Vector2(3f, 5f);
            Consumable item;

            switch (itemType)
            {
                case ItemType.HP_S:
                    item = new SmallHealthPot();
                    break;
                case ItemType.HP_M:
                    item = new MediumHealthPot();
                    break;
                case ItemType.HP_L:
                    item = new BigHealthPot();
                    break;
                case ItemType.Energy:
                    drawOffset.X += 1;
                    drawOffset.Y -= 1;
                    item = new EnergyPot();
                    break;
                case ItemType.DEF:
                    item = new ArmorPot();
                    break;
                case ItemType.DMG:
                    item = new DamagePot();
                    break;
                default:
                    item = null;
                    break;
            }

            // Slot 1 is filled first; if both slots are occupied, the consumable is discarded.
            if (Save.StageSave.saveInfo.itemSlot1 == null)
            {
                Save.StageSave.saveInfo.itemSlot1 = item;
                return;
            }else if (Save.StageSave.saveInfo.itemSlot2 == null)
            {
                Save.StageSave.saveInfo.itemSlot2 = item;
                return;
            }

        }

        public override void OnCollide(Object2D otherObject)
        {
            // Only the hero is turned away when the slots are full; other objects still reach
            // base.OnCollide.
            if (otherObject is Hero)
            {
                if (Save.StageSave.saveInfo.itemSlot1 != null && Save.StageSave.saveInfo.itemSlot2 != null)
                    return;
            }

            base.OnCollide(otherObject);
        }

    }
}
