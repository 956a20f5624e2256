/*
 * An NPC that appears only once the "world8Beaten" global switch is set, and sells the air
 * hookshot upgrade for 100 gold. While idle, the hero can touch it and press select to lock the
 * hero and open a dialog textbox. If the upgrade isn't owned, a SelectionBox also opens, and its
 * Confirm/Nope callbacks settle the sale. The talk state waits for the current textbox to be
 * killed, then unlocks the hero and starts a cooldown. Until the upgrade is bought, the NPC itself
 * updates and draws the item bobbing beside it; on purchase the item is handed to the sandbox and
 * to the hero's collectingItem state.
 */
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MelneTia.Objects.NPCs
{
    class BlacksmithPlus : Character
    {
        /// <summary>
        /// The textbox on screen for the current conversation; Confirm and Nope replace it, and
        /// UpdateTalk ends the conversation once its kill flag is set.
        /// </summary>
        public Textbox _textbox;
        /// <summary>
        /// Idle updates left before another conversation may start; set to 30 when one ends and
        /// counted down one per idle update.
        /// </summary>
        private int _talkCooldown;
        /// <summary>
        /// Read once from the global switch at construction; gates visibility, idle interaction and
        /// the anvil sound.
        /// </summary>
        private bool _enabled;
        private SelectionBox _selection;
        /// <summary>
        /// Created only when the NPC is enabled and the stage save lacks the upgrade.
        /// </summary>
        private Item _hookshotItem;
        /// <summary>
        /// True both after buying and when the item was never offered (disabled or already owned),
        /// so Update and Draw skip the item in either case.
        /// </summary>
        private bool _boughtItem;
        private readonly int _hookshoptUgradePrice = 100;
        private Vector2 _initialPosition;

        public BlacksmithPlus(Vector2 position) : base(Loader.LoadTexture("NPCs/blacksmith_2", Loader.ContentGroup.LEVEL))
        {
            _enabled = Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("world8Beaten");
            visible = _enabled;
            animation.visible = _enabled;
            Position = _initialPosition = position;
            // Without the upgrade and with the NPC enabled, the item is built for sale; otherwise
            // it is treated as already bought.
            if (!Save.StageSave.saveInfo.hasAirHookshotUpgrade && _enabled)
            {
                _hookshotItem = new Item(Loader.LoadTexture("Hud/ItemIcons/hookshot_2", Loader.ContentGroup.LEVEL), "hookshotAereo", Position);
                _boughtItem = false;
            }
            else
            {
                _boughtItem = true;
            }
            animation.AddAnimationC("idle", 64, 64, 8, 8, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0);
            animation.AddAnimationC("talk", 64, 64, 2, 12, Animation.LoopType.InfiniteLoop, 0, 64, 0, 0);
            animation.AddAnimationC("waiting", 64, 64, 1, 12, Animation.LoopType.InfiniteLoop, 128, 64, 0, 0);
            AddState("idle", UpdateIdle);
            AddState("talk", UpdateTalk);
            AddState("waiting", () => { });
            ChangeState("idle");
            // Registered here and played later by UpdateSound and by a successful Confirm.
            SoundManager.CreateSound("Bigorna", "Content/Sound/Level 0/Bigorna.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("ItemCollect", "Content/Sound/All/item.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void Update(GameTime gameTime)
        {
            if (!_boughtItem)
            {
                _hookshotItem.Update(gameTime);
                // Bobs the item around an offset of (50, 30) from the start position: sin times 2
                // gives ±2 px, and 0.005 rad per ms gives a period of about 1257 ms.
                _hookshotItem.Position = _initialPosition + new Vector2(50, 30 + ((float)Math.Sin(gameTime.TotalGameTime.TotalMilliseconds * 0.005f) * 2));
                // Truncates Y to a whole pixel.
                _hookshotItem.Position.Y = (int)_hookshotItem.Position.Y;
            }
            base.Update(gameTime);
        }

        public override void Initialize()
        {
            // Moves this NPC to index 0 of the sandbox object list before base initialization.
            Sandbox.Self.objList.Remove(this);
            Sandbox.Self.objList.Insert(0, this);
            base.Initialize();
        }

        private void UpdateIdle()
        {
            if (!_enabled)
            {
                return;
            }

            UpdateSound();

            // The cooldown blocks interaction until it reaches 0.
            if (_talkCooldown > 0)
            {
                _talkCooldown--;
                return;
            }

            // A conversation starts only when the hero overlaps the NPC and presses select in the
            // same update.
            if (Sandbox.Self.hero.collisionBounds.Intersects(this.collisionBounds))
            {
                if (Controller.IsSelectPressed())
                {
                    Sandbox.Self.hero.LockHero();
                    Sandbox.Self.hero.Velocity = Vector2.Zero;
                    string dialog = "";
                    // If the upgrade is owned, only a greeting is shown; otherwise the
                    // presentation text comes with a yes/no box placed 140 px right and 5 px down
                    // from the NPC.
                    if (Save.StageSave.saveInfo.hasAirHookshotUpgrade)
                    {
                        dialog = GetNpcString("blacksmith2_helloWithoutItem");
                    }
                    else
                    {
                        dialog = GetNpcString("blacksmith2_ItemPresentation");
                        _selection = new SelectionBox(Confirm, Nope);
                        _selection.Position = Position + new Vector2(140, 5);
                        Sandbox.Self.AddObject(_selection);
                    }
                    // Placed 80 px above the NPC, then centered.
                    _textbox = new Textbox(dialog, "Left", false, 4);
                    _textbox.Position = Position;
                    _textbox.Position.Y -= 80;
                    _textbox.CenterTextbox();
                    Sandbox.Self.AddObject(_textbox);
                    ChangeState("talk");
                }
            }
        }

        private void UpdateSound()
        {
            // The anvil sound fires on the animation update where timeCounter is exactly 24, at
            // half volume and 0.6 pitch, and only when enabled and on screen.
            if (animation.timeCounter == 24 && _enabled && onScreen)
            {
                var channel = SoundManager.PlaySceneSoundFX("Bigorna", false);
                channel.setVolume(0.5f);
                channel.setPitch(0.6f);
            }
        }

        private void Confirm()
        {
            // Exactly 100 gold is enough and leaves 0; the gold is untouched on failure.
            if (Save.StageSave.saveInfo.gold >= _hookshoptUgradePrice)
            {
                Save.StageSave.saveInfo.gold -= _hookshoptUgradePrice;
                _textbox.kill = true;
                _selection.kill = true;
                Save.StageSave.saveInfo.hasAirHookshotUpgrade = true;
                // The stage save becomes the current save before it is written; any exception from
                // SaveGame is swallowed, so the purchase goes ahead in memory either way.
                Save.CurrentSave = Save.StageSave;

                try
                {
                    Save.SaveGame();
                }
                catch
                {
                }

                // Fires the item's own collect/touch callbacks if any are set, then hands the item
                // to the hero's collectingItem state with the collect sound.
                _hookshotItem.OnCollect?.Invoke();
                _hookshotItem.OnTouch?.Invoke();
               
                Hero hero = Sandbox.Self.hero;
                hero.ChangeState("collectingItem", false);
                hero.collectingItem = _hookshotItem;
                SoundManager.PlaySound("ItemCollect", false, ChannelGroupManager.SceneFX);
                _hookshotItem.collecting = true;
                _hookshotItem.alpha = 1;
                // Once _boughtItem is true, the NPC stops updating and drawing the item itself, so
                // the item now lives in the sandbox object list.
                Sandbox.Self.AddObject(_hookshotItem);
                hero.isAirHookshotUpgradeAvaiable = true;
                _boughtItem = true;

                // The thank-you text replaces the closed presentation; UpdateTalk ends the
                // conversation when this box is killed.
                _textbox = new Textbox(GetNpcString("blacksmith2_ThankYou"), "Left", false, 4);
                _textbox.Position = Position + new Vector2(0, -96);
                _textbox.CenterTextbox();
                Sandbox.Self.AddObject(_textbox);
            }
            else
            {
                // Without enough gold, the presentation and selection are both closed and a
                // refusal message takes their place.
                _textbox.kill = true;
                _textbox = new Textbox(GetNpcString("blacksmith2_NotEnoughMoney"), "Left", false, 4);
                _textbox.Position = Position + new Vector2(0, -96);
                _textbox.CenterTextbox();
                Sandbox.Self.AddObject(_textbox);
                _selection.kill = true;
            }
        }

        /// <summary>
        /// Swaps in the refusal text; the conversation ends when that textbox is killed.
        /// </summary>
        private void Nope()
        {
            _textbox.kill = true;
            _textbox = new Textbox(GetNpcString("blacksmith2_heroSaidNo"), "Left", false, 4);
            _textbox.Position = Position + new Vector2(0, -96);
            _textbox.CenterTextbox();
            Sandbox.Self.AddObject(_textbox);
        }

        private void UpdateTalk()
        {
            // After the hero's collectingItem animation ends, the textbox starts to fade and the
            // hero stays locked until the box is killed.
            if (Sandbox.Self.hero.animation.animationEnded && Sandbox.Self.hero.animation.Is("collectingItem"))
            {
                if (_textbox != null)
                {
                    _textbox.disappearing = true;
                }
                Sandbox.Self.hero.LockHero();
            }
            // Closing the last textbox frees the hero and returns to idle behind a 30-update
            // cooldown.
            if (_textbox.kill == true)
            {
                _textbox = null;
                Sandbox.Self.hero.UnlockHero();
                _talkCooldown = 30;
                ChangeState("idle");
            }
        }

        public override void CalculateCollisionBounds()
        {
            // A 64x80 box built at Position and then adjusted by CenterOnTopLeft.
            collisionBounds = (new Rectangle(Position.intX(), Position.intY(), 64, 80)).CenterOnTopLeft();
        }

        /// <summary>
        /// Looks up localized NPC text by key.
        /// </summary>
        string GetNpcString(string name)
        {
            return LanguageManager.GetNPCString(name);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The floating item is drawn before the NPC, so the NPC sprite is drawn over it.
            if (!_boughtItem)
            {
                _hookshotItem.Draw(spriteBatch);
            }

            base.Draw(spriteBatch);
        }
    }
}
