/*
 * Runs an in-world shop menu made of a grid of PurchasableItem icons, a cursor moved by
 * directional input, a confirmation SelectionBox and a Textbox. The Textbox shows either the
 * selected item's description or a short status message. While isActive is set, Update sends input
 * to the selection handler or to the confirmation handler, depending on _confirmingBuy.
 * ConfirmBuy, or the exit item directly, calls PurchasableItem.OnPurchase, which checks gold and
 * the item's global switch, charges the cost and runs the item's effect on the shared stage save.
 * ActivateShop must run before the shop acts as active, because it creates the first description,
 * and DeactivateShop releases the hero and raises ShopDeactivated.
 */
using MelneTia.Core;
using MelneTia.Core.Utils;
using MelneTia.Engine;
using MelneTia.Objects.Consumables;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace MelneTia.Objects.NPCs {
    /// <summary>
    /// Stays in the scene while closed; in that state Update returns at once and Draw only draws
    /// the item icons.
    /// </summary>
    internal class Shop : Object2D {
        /// <summary>
        /// Outcome of a purchase callback. ConfirmBuy maps each of the first four values to a
        /// status message; only DeactivateShop returns ExitShop, and the exit item reaches it
        /// without going through confirmation.
        /// </summary>
        public enum BuyResults {
            NotEnoughGold,
            NotEnoughInventary,
            NotAvaiable,
            OK,
            ExitShop
        }

        /// <summary>
        /// Index into purchasableItems of the highlighted entry. Both stock layouts hold eight
        /// entries with the exit item last, and the navigation arithmetic in VerifySelectingInput
        /// depends on that order.
        /// </summary>
        private int selectedItem = 0;
        private Texture2D selection;
        /// <summary>
        /// Rebuilt on every change of selection or status, so it holds whatever text is on screen.
        /// It stays null until ActivateShop first calls SetItemText.
        /// </summary>
        private Textbox description;
        private List<PurchasableItem> purchasableItems = new List<PurchasableItem>();
        /// <summary>
        /// True from the moment a confirmation box opens until ConfirmBuy, DenyBuy or a back press
        /// clears it; Update uses it to choose which input handler runs.
        /// </summary>
        private bool _confirmingBuy;
        private SelectionBox _confirmation;
        /// <summary>
        /// Item waiting for confirmation; it is cleared together with _confirmation and
        /// _confirmingBuy on every way out of the confirming mode.
        /// </summary>
        private PurchasableItem _desiredItem;

        public bool isActive;
        /// <summary>
        /// 0 selects the first stock layout, a 120-pixel text offset and the Female message keys;
        /// any other value selects the second layout, 130 pixels and the Male keys.
        /// </summary>
        private int _shopIndex;

        /// <summary>
        /// Invoked first inside DeactivateShop, before the shop moves back down a layer and
        /// releases the hero.
        /// </summary>
        public Action ShopDeactivated;

        /// <summary>
        /// Each status message sets this to restore the selected item's description later; LEFT and
        /// RIGHT navigation end it early.
        /// </summary>
        private ActionTimer _thankyouTimer;

        /// <summary>
        /// Loads the cursor texture and registers the three menu sound effects. spriteLayer 2 is
        /// the resting layer that DeactivateShop returns the shop to.
        /// </summary>
        public Shop(int shopIndex, Vector2 position) : base(null) {
            this.Position = position;

            selection = Loader.LoadTexture("Hud/shop_selection", Loader.ContentGroup.LEVEL);

            // Runs after Position is assigned, because every icon position is an offset from it.
            InitializeItems(shopIndex);

            SoundManager.CreateSound("shop_select", "Content/Sound/Hud/Selection.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("purchase", "Content/Sound/Hud/Purchase.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("exitShop", "Content/Sound/Hud/Close 1.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            
            spriteLayer = 2;
            lowPriority = true;

            // InitializeItems receives the index as a parameter, so assigning the field after it
            // does not change the stock.
            this._shopIndex = shopIndex;
        }               

        private void InitializeItems(int shopIndex) 
        {
            // Stock for shop 0 is a three-column grid at x offsets 0, 32 and 64 and y offsets -32,
            // 0 and 32, filled row by row. Indices 0-2 and 3-5 form the first two rows, 6 and the
            // exit at 7 form the last, and the middle cell of that row is left empty.
            if(shopIndex == 0) 
            {
                // Each description fills the shared template with the localized name, the price
                // and the localized details. The price here must match the cost argument and any
                // refund in the item's OnBuy method.
                string description = string.Format(GetShopString("DescriptionTemplate"),  GetShopString("Heart_Name"), 500, GetShopString("Heart_Description"));
                // A non-empty switch name makes the item one-time: once its global switch is set,
                // the icon is greyed out and OnPurchase returns NotAvaiable.
                PurchasableItem item = new PurchasableItem(  GetShopString("Heart_Name"), "SHOP_HEART_1", Loader.LoadTexture("Objects/piece_heart", Loader.ContentGroup.LEVEL), OnBuy_Heart, 500, description);
                item.position = this.Position + new Vector2(0, -32);
                purchasableItems.Add(item);
                description = string.Format(GetShopString("DescriptionTemplate"), GetShopString("Fireball_Upgrade_1_Name"), 750, GetShopString("Fireball_Upgrade_1_Description"));
                item = new PurchasableItem(GetShopString("Fireball_Upgrade_1_Name"), "FIREBALL_UPG_1", Loader.LoadTexture("Hud/ItemIcons/fireball_S", Loader.ContentGroup.LEVEL), OnBuy_Fireball_1, 750, description);
                item.position = this.Position + new Vector2(32, -32);
                purchasableItems.Add(item);
                description = string.Format(GetShopString("DescriptionTemplate"), GetShopString("EnergyPiece_Name"), 500, GetShopString("EnergyPiece_Description"));
                item = new PurchasableItem(GetShopString("EnergyPiece_Name"), "SHOP_ENERGY_1", Loader.LoadTexture("Objects/piece_energy", Loader.ContentGroup.LEVEL), OnBuy_EnergyPiece, 500, description);
                item.position = this.Position + new Vector2(64, -32);
                purchasableItems.Add(item);
                description = string.Format(GetShopString("DescriptionTemplate"), GetShopString("HP_S_Name"), 75, GetShopString("HP_S_Description"));
                // An empty switch name makes the potion repeatable, limited only by gold and the
                // two item slots.
                item = new PurchasableItem(GetShopString("HP_S_Name"), "", Loader.LoadTexture("Hud/ItemIcons/Potion_HP_S", Loader.ContentGroup.LEVEL), OnBuy_HP_Small, 75, description);
                item.position = this.Position + new Vector2(0, 0);
                purchasableItems.Add(item);
                description = string.Format(GetShopString("DescriptionTemplate"), GetShopString("Energy_Name"), 100, GetShopString("Energy_Description"));
                item = new PurchasableItem(GetShopString("Energy_Name"), "", Loader.LoadTexture("Hud/ItemIcons/Potion_Energy", Loader.ContentGroup.LEVEL), OnBuy_Energy, 100, description);
                item.position = this.Position + new Vector2(32, 0);
                purchasableItems.Add(item);
                description = string.Format(GetShopString("DescriptionTemplate"), GetShopString("Armor_Name"), 75, GetShopString("Armor_Description"));
                item = new PurchasableItem(GetShopString("Armor_Name"), "", Loader.LoadTexture("Hud/ItemIcons/Potion_DEF", Loader.ContentGroup.LEVEL), OnBuy_Armor, 75, description);
                item.position = this.Position + new Vector2(64, 0);
                purchasableItems.Add(item);
                description = string.Format(GetShopString("DescriptionTemplate"), GetShopString("Life_Name"), 100, GetShopString("Life_Description"));
                item = new PurchasableItem(GetShopString("Life_Name"), "", Loader.LoadTexture("Objects/lifeToken", Loader.ContentGroup.LEVEL), OnBuy_Life, 100, description);
                item.position = this.Position + new Vector2(0, 32);
                purchasableItems.Add(item);
                description = GetShopString("Shop_Exit");
                // The exit entry uses the literal name Exit, which VerifySelectingInput checks to
                // skip confirmation. Its cost of 0 lets OnPurchase reach DeactivateShop whenever
                // gold is not negative.
                item = new PurchasableItem("Exit", "", Loader.LoadLanguageDependentTexture("Hud/ItemIcons/exit", Loader.ContentGroup.LEVEL), DeactivateShop, 0, description);
                item.position = this.Position + new Vector2(64, 32);
                purchasableItems.Add(item);
            }
            else 
            {
                // Stock for any other index keeps the same eight-entry order on a grid shifted to
                // x -16, 16 and 48 and y -64, -32 and 0. It has higher prices, and sells the
                // second fireball upgrade, medium and large health potions, damage potion and dash
                // upgrade instead of the first upgrade, small health, energy and armor potions and
                // the life.
                string description = string.Format(GetShopString("DescriptionTemplate"), GetShopString("Heart_Name"), 750, GetShopString("Heart_Description"));
                // Heart and energy pieces use a different switch name per shop, so each shop's
                // one-time copy is tracked separately.
                PurchasableItem item = new PurchasableItem(GetShopString("Heart_Name"), "SHOP_HEART_2", Loader.LoadTexture("Objects/piece_heart", Loader.ContentGroup.LEVEL), OnBuy_Heart, 750, description);
                item.position = this.Position + new Vector2(-16, -64);
                purchasableItems.Add(item);
                description = string.Format(GetShopString("DescriptionTemplate"), GetShopString("Fireball_Upgrade_2_Name"), 1250, GetShopString("Fireball_Upgrade_2_Description"));
                item = new PurchasableItem(GetShopString("Fireball_Upgrade_2_Name"), "FIREBALL_UPG_2", Loader.LoadTexture("Hud/ItemIcons/fireball_G", Loader.ContentGroup.LEVEL), OnBuy_Fireball_2, 1250, description);
                item.position = this.Position + new Vector2(16, -64);
                purchasableItems.Add(item);
                description = string.Format(GetShopString("DescriptionTemplate"), GetShopString("EnergyPiece_Name"), 750,  GetShopString("EnergyPiece_Description"));
                item = new PurchasableItem(GetShopString("EnergyPiece_Name"), "SHOP_ENERGY_2", Loader.LoadTexture("Objects/piece_energy", Loader.ContentGroup.LEVEL), OnBuy_EnergyPiece, 750, description);
                item.position = this.Position + new Vector2(48, -64);
                purchasableItems.Add(item);
                description = string.Format(GetShopString("DescriptionTemplate"), GetShopString("HP_M_Name"), 100, GetShopString("HP_M_Description"));
                item = new PurchasableItem(GetShopString("HP_M_Name"), "", Loader.LoadTexture("Hud/ItemIcons/Potion_HP_M", Loader.ContentGroup.LEVEL), OnBuy_HP_Medium, 100, description);
                item.position = this.Position + new Vector2(-16, -32);
                purchasableItems.Add(item);
                description = string.Format(GetShopString("DescriptionTemplate"), GetShopString("Damage_Name"), 120, GetShopString("Damage_Description"));
                item = new PurchasableItem(GetShopString("Damage_Name"), "", Loader.LoadTexture("Hud/ItemIcons/Potion_DMG", Loader.ContentGroup.LEVEL), OnBuy_Damage, 120, description);
                item.position = this.Position + new Vector2(16, -32);
                purchasableItems.Add(item);
                description = string.Format(GetShopString("DescriptionTemplate"), GetShopString("HP_L_Name"), 150, GetShopString("HP_L_Description"));
                item = new PurchasableItem(GetShopString("HP_L_Name"), "", Loader.LoadTexture("Hud/ItemIcons/Potion_HP_L", Loader.ContentGroup.LEVEL), OnBuy_HP_Large, 150, description);
                item.position = this.Position + new Vector2(48, -32);
                purchasableItems.Add(item);
                description = string.Format(GetShopString("DescriptionTemplate"), GetShopString("Dash_Name"), 1000, GetShopString("Dash_Description"));
                item = new PurchasableItem(GetShopString("Dash_Name"), "DASH_UPG", Loader.LoadTexture("Hud/ItemIcons/upgrade_dash", Loader.ContentGroup.LEVEL), OnBuy_DashUpgrade, 1000, description);
                item.position = this.Position + new Vector2(-16, 0);
                purchasableItems.Add(item);
                description = GetShopString("Shop_Exit");
                item = new PurchasableItem("Exit", "", Loader.LoadLanguageDependentTexture("Hud/ItemIcons/exit", Loader.ContentGroup.LEVEL), DeactivateShop , 0, description);
                item.position = this.Position + new Vector2(48, 0);
                purchasableItems.Add(item);
            }
        }

        /// <summary>
        /// Called by PurchasableItem.OnPurchase after the cost has already been taken. It fills the
        /// first empty slot, checking slot 1 before slot 2. When both slots are full it refunds 75
        /// gold itself and returns NotEnoughInventary, so ConfirmBuy shows the inventory-full
        /// message.
        /// </summary>
        private BuyResults OnBuy_HP_Small() 
        {
            if (Save.StageSave.saveInfo.itemSlot1 == null)
            {
                Save.StageSave.saveInfo.itemSlot1 = new SmallHealthPot();
                return BuyResults.OK;
            }
            else if (Save.StageSave.saveInfo.itemSlot2 == null)
            {
                Save.StageSave.saveInfo.itemSlot2 = new SmallHealthPot();
                return BuyResults.OK;
            }
            Save.StageSave.saveInfo.gold += 75;
            return BuyResults.NotEnoughInventary;
        }
        /// <summary>
        /// Same slot logic as OnBuy_HP_Small; the 100-gold refund must equal this potion's price in
        /// InitializeItems.
        /// </summary>
        private BuyResults OnBuy_HP_Medium() {
            if (Save.StageSave.saveInfo.itemSlot1 == null) {
                Save.StageSave.saveInfo.itemSlot1 = new MediumHealthPot();
                return BuyResults.OK;
            } 
            else if(Save.StageSave.saveInfo.itemSlot2 == null)
            {
                Save.StageSave.saveInfo.itemSlot2 = new MediumHealthPot();
                return BuyResults.OK;
            }
            Save.StageSave.saveInfo.gold += 100;
            return BuyResults.NotEnoughInventary;
        }
        /// <summary>
        /// Same slot logic; the 150-gold refund must equal the large potion's price.
        /// </summary>
        private BuyResults OnBuy_HP_Large() {
            if (Save.StageSave.saveInfo.itemSlot1 == null) {
                Save.StageSave.saveInfo.itemSlot1 = new BigHealthPot();
                return BuyResults.OK;
            } 
            else if(Save.StageSave.saveInfo.itemSlot2 == null)
            {
                Save.StageSave.saveInfo.itemSlot2 = new BigHealthPot();
                return BuyResults.OK;
            }
            Save.StageSave.saveInfo.gold += 150;
            return BuyResults.NotEnoughInventary;
        }
        /// <summary>
        /// Same slot logic; the 100-gold refund must equal the energy potion's price.
        /// </summary>
        private BuyResults OnBuy_Energy() {
            if (Save.StageSave.saveInfo.itemSlot1 == null) {
                Save.StageSave.saveInfo.itemSlot1 = new EnergyPot();
                return BuyResults.OK;
            } 
            else if(Save.StageSave.saveInfo.itemSlot2 == null)
            {
                Save.StageSave.saveInfo.itemSlot2 = new EnergyPot();
                return BuyResults.OK;
            }
            Save.StageSave.saveInfo.gold += 100;
            return BuyResults.NotEnoughInventary;
        }
        /// <summary>
        /// Same slot logic; the 75-gold refund must equal the armor potion's price.
        /// </summary>
        private BuyResults OnBuy_Armor() {
            if (Save.StageSave.saveInfo.itemSlot1 == null) {
                Save.StageSave.saveInfo.itemSlot1 = new ArmorPot();
                return BuyResults.OK;
            } 
            else if(Save.StageSave.saveInfo.itemSlot2 == null)
            {
                Save.StageSave.saveInfo.itemSlot2 = new ArmorPot();
                return BuyResults.OK;
            }
            Save.StageSave.saveInfo.gold += 75;
            return BuyResults.NotEnoughInventary;
        }
        /// <summary>
        /// Adds to both the current and total heart-piece counts, refills HP to maxHP and shows the
        /// HUD heart box. It always returns OK, so the gold and switch already committed by
        /// OnPurchase stand.
        /// </summary>
        private BuyResults OnBuy_Heart() {
            Save.StageSave.saveInfo.heartPieces++;
            Save.StageSave.saveInfo.totalHeartPieces++;
            Sandbox.Self.hero.currentHP = Sandbox.Self.hero.maxHP;
            Sandbox.Self.hud.heartBox.Show();
            return BuyResults.OK;
        }
        /// <summary>
        /// Same slot logic; the 120-gold refund must equal the damage potion's price.
        /// </summary>
        private BuyResults OnBuy_Damage() {
            if (Save.StageSave.saveInfo.itemSlot1 == null) {
                Save.StageSave.saveInfo.itemSlot1 = new DamagePot();
                return BuyResults.OK;
            } 
            else if(Save.StageSave.saveInfo.itemSlot2 == null)
            {
                Save.StageSave.saveInfo.itemSlot2 = new DamagePot();
                return BuyResults.OK;
            }
            Save.StageSave.saveInfo.gold += 120;
            return BuyResults.NotEnoughInventary;
        }
        /// <summary>
        /// Mirrors OnBuy_Heart for energy: both piece counts go up, energy refills to maxEnergy and
        /// the HUD energy box is shown.
        /// </summary>
        private BuyResults OnBuy_EnergyPiece() {
            Save.StageSave.saveInfo.energyPieces++;
            Save.StageSave.saveInfo.totalEnergyPieces++;
            Sandbox.Self.hero.energy = Sandbox.Self.hero.maxEnergy;
            Sandbox.Self.hud.energyBox.Show();
            return BuyResults.OK;
        }
        private BuyResults OnBuy_Fireball_1() {
            Save.StageSave.saveInfo.hasSmallFireball = true;
            return BuyResults.OK;
        }
        private BuyResults OnBuy_Fireball_2() {
            Save.StageSave.saveInfo.hasBigFireball = true;
            return BuyResults.OK;
        }
        /// <summary>
        /// Repeatable purchase that adds one life and shows the HUD life box with its sound; no
        /// upper limit is checked here.
        /// </summary>
        private BuyResults OnBuy_Life() {
            Save.StageSave.saveInfo.lives++;
            Sandbox.Self.hud.lifeBox.Show();
            Sandbox.Self.hud.lifeBox.PlaySound();
            return BuyResults.OK;
        }
        private BuyResults OnBuy_DashUpgrade() {
            Save.StageSave.saveInfo.hasDashUpgrade = true;
            return BuyResults.OK;
        }

        /// <summary>
        /// Parameterless wrapper so that SetItemText(true) can serve as an ActionTimer callback.
        /// </summary>
        private void SetItemTextSkipAppear() {
            SetItemText(true);
        }

        /// <summary>
        /// Replaces the Textbox instead of editing its text. The new box is placed above the shop
        /// Position, 120 pixels for shop 0 and 130 otherwise, and then centred.
        /// </summary>
        private void SetItemText(bool skipAppear) {

            description = new Textbox(purchasableItems[selectedItem].description, "Left", false, (int)DefaultFonts.PixxlerRegular8);
            description.Position = Position;
            description.Position.Y -= _shopIndex == 0 ? 120 : 130;
            
            description.ignoreInput = true;

            // Only ActivateShop passes false; every later rebuild, including timer restores, skips
            // the appear effect.
            if (skipAppear) {
                description.SkipAppear();
            }
            description.CenterTextbox();
        }

        /// <summary>
        /// Called from outside to open the menu. Resetting selectedItem puts the cursor on the
        /// first item on each visit. SetItemText must run here because Update and Draw use
        /// description while isActive is true.
        /// </summary>
        public void ActivateShop() {
            selectedItem = 0;
            // Raises the shop to layer 4 while it is open; DeactivateShop puts it back on layer 2.
            Sandbox.Self.MoveObjectToLayer(this, 4);
            Sandbox.Self.hero.LockHero();
            Sandbox.Self.hero.Velocity = Vector2.Zero;
            isActive = true;
            SetItemText(false);
            HUD.ControllToolTip.Show();
        }

        /// <summary>
        /// Serves as the exit item's purchase callback, hence the BuyResults return type.
        /// ShopDeactivated fires before anything else here, and the Shopkeeper handler also unlocks
        /// the hero.
        /// </summary>
        private Shop.BuyResults DeactivateShop() {
            if (ShopDeactivated != null) {
                ShopDeactivated();
            }
            Sandbox.Self.MoveObjectToLayer(this, 2);
            SoundManager.PlaySceneSoundFX("exitShop", false).setVolume(0.5f);
            Sandbox.Self.hero.UnlockHero();
            Sandbox.Self.hero.ChangeState("idle");
            Sandbox.Self.hero.Velocity = Vector2.Zero;
            isActive = false;
            HUD.ControllToolTip.Hide();
            return BuyResults.ExitShop;
        }

        /// <summary>
        /// A closed shop skips everything, including base.Update. The description is updated after
        /// input handling, so a Textbox rebuilt this frame is the one that gets updated.
        /// </summary>
        public override void Update(GameTime gameTime) {
            if (!isActive) {
                return;
            }
            if (!_confirmingBuy) {
                VerifySelectingInput();
            } 
            else
            {
                VerifyBuyingInput();
            }
            
            description.Update(gameTime);
            base.Update(gameTime);
        }

        /// <summary>
        /// Each check runs in the same frame, so several presses can apply at once, in the order
        /// RIGHT, LEFT, select, back, DOWN, UP.
        /// </summary>
        private void VerifySelectingInput()
        {
            if (Core.Controller.KeyPressed(KeyAction.Command.RIGHT)) {
                // RIGHT and LEFT wrap around the whole list. With eight entries, RIGHT from 7
                // gives 8 % 8 = 0. LEFT from 0 gives -1 % 8 = -1, which the loop raises to 7.
                selectedItem++;
                selectedItem %= purchasableItems.Count;
                while (selectedItem < 0) {
                    selectedItem += purchasableItems.Count;
                }
                SoundManager.PlaySceneSoundFX("shop_select", false).setVolume(0.5f);
                // Ends any pending status-message timer when the cursor moves.
                _thankyouTimer?.EndTimer();
                SetItemText(true);
            }
            if (Core.Controller.KeyPressed(KeyAction.Command.LEFT)) {
                selectedItem--;
                selectedItem %= purchasableItems.Count;
                while (selectedItem < 0) {
                    selectedItem += purchasableItems.Count;
                }
                SetItemText(true);
                _thankyouTimer?.EndTimer();
                SoundManager.PlaySceneSoundFX("shop_select", false).setVolume(0.5f);
            }
            // Select on a real item opens a confirmation box. On the exit item it calls OnPurchase
            // at once, which runs DeactivateShop.
            if (Core.Controller.IsSelectPressed()) {
                _desiredItem = purchasableItems[selectedItem];
                if (_desiredItem.ItemName != "Exit")
                {
                    SoundManager.PlaySceneSoundFX("Confirm 2", false).setVolume(0.5f);
                    _desiredItem = purchasableItems[selectedItem];
                    _confirmingBuy = true;
                    // The box calls back into ConfirmBuy or DenyBuy. It is added to the scene
                    // separately and later removed through its kill flag.
                    _confirmation = new SelectionBox(new Action(ConfirmBuy), new Action(DenyBuy)
                    );
                    _confirmation.Position = this.Position + new Vector2(110, -30);
                    Sandbox.Self.AddObject(_confirmation);
                    SetConfirmationText();
                } else
                {
                    SoundManager.PlaySceneSoundFX("Cancel", false).setVolume(0.5f);
                    _desiredItem.OnPurchase();
                }
            }
            // Back moves the cursor to the exit item, which is last in both layouts. It only moves
            // the cursor, so a select press is still needed to leave.
            if (Core.Controller.IsBackPressed() && selectedItem != purchasableItems.Count - 1) {
                selectedItem = purchasableItems.Count - 1;
                SetItemText(true);
                SoundManager.PlaySceneSoundFX("Cancel", false).setVolume(0.5f);
            }
            // DOWN moves down a row by adding 3 and clamps to the exit item. From 4, 4 + 3 = 7
            // lands on exit; from 5, 8 becomes 7; from 6, 9 becomes 7.
            if (Core.Controller.KeyPressed(KeyAction.Command.DOWN)) {
                selectedItem += 3;
                if (selectedItem >= purchasableItems.Count) {
                    selectedItem = purchasableItems.Count - 1;
                }
                SetItemText(true);
                SoundManager.PlaySceneSoundFX("shop_select", false).setVolume(0.5f);
            }
            // UP subtracts 3, except from the exit item at 7, which sits in the third column, so 7
            // - 2 = 5 is the cell above it. Results below zero get 3 added back: from 1, 1 - 3 =
            // -2 becomes 1, so the cursor stays in the top row.
            if (Core.Controller.KeyPressed(KeyAction.Command.UP)) {
                if (selectedItem == 7) {
                    selectedItem -= 2;
                }
                else {
                    selectedItem -= 3;
                }
                while (selectedItem < 0) {
                    selectedItem += 3;
                }
                SetItemText(true);
                SoundManager.PlaySceneSoundFX("shop_select", false).setVolume(0.5f);
            }
        }
        
        /// <summary>
        /// Runs when the player accepts in the SelectionBox; the purchase result decides which
        /// status message replaces the description.
        /// </summary>
        private void ConfirmBuy() {
            switch (_desiredItem.OnPurchase()) {
                case BuyResults.NotEnoughGold:
                SetNotEnoughGold();
            break;
                case BuyResults.NotEnoughInventary:
                SetInventoryFullText();
            break;
                case BuyResults.NotAvaiable:
                SetNotAvaiable();
            break;
                case BuyResults.OK:
                SetThanks();
            break;
            }

            // The box is closed and the confirming state cleared for every result, so input
            // returns to VerifySelectingInput on the next frame.
            _confirmation.kill = true;
            _confirmingBuy = false;
            _desiredItem = null;
        }
        /// <summary>
        /// Status messages share one pattern: build the text using SetItemText's position rules,
        /// then start _thankyouTimer to restore the item description.
        /// </summary>
        private void SetThanks()
        {
            description = new Textbox(GetShopString(_shopIndex == 0 ? "Shop_Thanks_Female" : "Shop_Thanks_Male"), "Left", false, (int)DefaultFonts.PixxlerRegular8);
            description.Position = this.Position;
            description.Position.Y -= _shopIndex == 0 ? 120 : 130;

            description.ignoreInput = true;
            description.SkipAppear();
            description.CenterTextbox();
            // Thanks and inventory-full wait 2 * 60 = 120 timer units; the gold and availability
            // errors wait 2 * 60 + 40 = 160.
            _thankyouTimer = new ActionTimer(2 * 60, SetItemTextSkipAppear);
        }

        private void SetNotEnoughGold()
        {
            description = new Textbox(GetShopString(_shopIndex == 0 ? "Shop_NoGold_Female" : "Shop_NoGold_Male"), "Left", false, (int)DefaultFonts.PixxlerRegular8);
            description.Position = this.Position;
            description.Position.Y -= _shopIndex == 0 ? 120 : 130;

            description.ignoreInput = true;
            description.SkipAppear();
            description.CenterTextbox();
            _thankyouTimer = new ActionTimer(2 * 60 + 40, SetItemTextSkipAppear);
        }

        private void SetNotAvaiable()
        {
            description = new Textbox(GetShopString(_shopIndex == 0 ? "Shop_NotAvaiable_Female" : "Shop_NotAvaiable_Male"), "Left", false, (int)DefaultFonts.PixxlerRegular8);
            description.Position = this.Position;
            description.Position.Y -= _shopIndex == 0 ? 120 : 130;

            description.ignoreInput = true;
            description.SkipAppear();
            description.CenterTextbox();
            _thankyouTimer = new ActionTimer(2 * 60 + 40, SetItemTextSkipAppear);
        }

        /// <summary>
        /// Uses a single message key for both shops, unlike the other status messages.
        /// </summary>
        private void SetInventoryFullText()
        {
            description = new Textbox(GetShopString("Shop_Inventory_Full"), "Left", false, (int)DefaultFonts.PixxlerRegular8);
            description.Position = this.Position;
            description.Position.Y -= _shopIndex == 0 ? 120 : 130;

            description.ignoreInput = true;
            description.SkipAppear();
            description.CenterTextbox();
            _thankyouTimer = new ActionTimer(2 * 60, SetItemTextSkipAppear);
        }

        /// <summary>
        /// Called by the SelectionBox when the player refuses; it does the same cleanup as a back
        /// press in VerifyBuyingInput, without the sound.
        /// </summary>
        private void DenyBuy()  
        {
            _confirmation.kill = true;
            _confirmingBuy = false;
            _desiredItem = null;
            SetItemText(true);
        }
        /// <summary>
        /// While confirming, only back is checked here; accepting and refusing are handled by the
        /// SelectionBox.
        /// </summary>
        private void VerifyBuyingInput()
        {
            if (Core.Controller.IsBackPressed()) {
                // Played with PlaySound on the global channel group, unlike the scene effects used
                // elsewhere in the menu.
                SoundManager.PlaySound("Cancel", false, ChannelGroupManager.GlobalSound).setVolume(0.55f);
                _confirmation.kill = true;
                _confirmingBuy = false;
                _desiredItem = null;
                SetItemText(true);
            }
        }

        /// <summary>
        /// Fills the confirmation template with the item's name and Cost, read at selectedItem,
        /// which equals _desiredItem when called from VerifySelectingInput.
        /// </summary>
        private void SetConfirmationText()
        {
            PurchasableItem purchasableItem = purchasableItems[selectedItem];
            description = new Textbox(string.Format(GetShopString("Shop_Confirmation"), purchasableItem.ItemName, purchasableItem.Cost), "Left", false, (int)DefaultFonts.PixxlerRegular8);
            description.Position = this.Position;
            description.Position.Y -= _shopIndex == 0 ? 120 : 130;

            description.ignoreInput = true;
            description.SkipAppear();
            description.CenterTextbox();
        }

        private string GetShopString(string name)
        {
            return LanguageManager.GetShopString(name);
        }

        /// <summary>
        /// Icons are drawn whether or not the shop is open. The cursor frame and description are
        /// drawn only while active, because description is null before the first ActivateShop.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch) {
            base.Draw(spriteBatch);
            foreach (PurchasableItem item in purchasableItems) {
                item.Draw(spriteBatch);
            }
            if (isActive)
            {
                ExtensionMethods.DrawCentered(spriteBatch, selection, purchasableItems[selectedItem].position, Color.White, 0);
            
                description.Draw(spriteBatch);
            }
        }
    }

    /// <summary>
    /// One shop entry: icon, grid position, price, description and a callback run on purchase. A
    /// global switch, when present, makes it a one-time item.
    /// </summary>
    internal class PurchasableItem {
        public Vector2 position;
        public Texture2D texture;
        /// <summary>
        /// Null for repeatable items; every read of its value checks repeatable first.
        /// </summary>
        private Switch targetSwitch;
        public int Cost;
        public string description;
        public string ItemName;
        private bool repeatable;
        private Func<Shop.BuyResults> onPurchaseAction;

        /// <summary>
        /// The switch is looked up once here, so the item keeps reading that same Switch object
        /// afterwards. The buyError sound is registered again for every item created.
        /// </summary>
        public PurchasableItem(string itemName, string switchName, Texture2D iconTexture, Func<Shop.BuyResults> onPurchase, int cost, string description) {
            if (switchName == "") {
                repeatable = true;
            }
            else {
                targetSwitch = Save.StageSave.saveInfo.globalSwitches.GetSwitch(switchName);
            }
            ItemName = itemName;
            texture = iconTexture;
            onPurchaseAction = onPurchase;
            this.description = description;
            Cost = cost;
            SoundManager.CreateSound("buyError", "Content/Sound/Hud/Nope.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        /// <summary>
        /// Checks run in order: not enough gold, then already bought, then charge and run the
        /// callback. For a 500-gold heart with 600 gold and its switch unset, the switch is set,
        /// gold drops to 100 and OnBuy_Heart runs. With 400 gold nothing changes and NotEnoughGold
        /// is returned.
        /// </summary>
        public virtual Shop.BuyResults OnPurchase() {
            if (Save.StageSave.saveInfo.gold < Cost) {
                SoundManager.PlaySceneSoundFX("buyError", false);
                return Shop.BuyResults.NotEnoughGold;
            }
            if (!repeatable && targetSwitch.value) {
                SoundManager.PlaySceneSoundFX("buyError", false);
                return Shop.BuyResults.NotAvaiable;
            }

            if (repeatable || !targetSwitch.value) {
                // The switch and the gold are committed before the callback runs, so a callback
                // that fails, like the potion ones with full slots, must give the gold back
                // itself.
                if(targetSwitch != null)
                {
                    targetSwitch.value = true;
                }
                Save.StageSave.saveInfo.gold -= Cost;
                Shop.BuyResults result = onPurchaseAction();
                if(result == Shop.BuyResults.OK)
                {
                    SoundManager.PlaySceneSoundFX("purchase", false);
                }
                return result;
            }
            return Shop.BuyResults.OK;
        }

        public virtual void Draw(SpriteBatch spriteBatch) {
            // Already-bought one-time items are drawn tinted dark grey. The repeatable check comes
            // first because those items have a null switch.
            if (repeatable || !targetSwitch.value) {
                ExtensionMethods.DrawCentered(spriteBatch, texture, position, Color.White, 0);
            }
            else {
                ExtensionMethods.DrawCentered(spriteBatch, texture, position, new Color(58, 58, 58), 0);
            }
        }
    }
}
