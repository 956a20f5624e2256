/*
 * Places a sleeping NPC that owns a shop with index 0 and opens it when the hero overlaps the NPC
 * and presses select. The state flow runs sleepy, then waking, whose one-shot animation ends in
 * StartShop and activates the shop, then awake while the menu is open. The shop's ShopDeactivated
 * event returns the NPC to sleepy and releases the hero.
 */
using MelneTia.Core;
using MelneTia.Core.Utils;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.NPCs {
    internal class Shopkeeper : Character {
        Shop shop;
        public Shopkeeper(Vector2 position) : base(MelneTia.Loader.LoadTexture("NPCs/shopkeeper1",MelneTia.Loader.ContentGroup.LEVEL)) 
        {
            // The sprite is shifted 32 pixels right and down, while the shop is built at the
            // unshifted position, so its item grid is laid out from that point.
            Position = position + new Vector2(32, 32);
            ApplyGravity = false;
            collidesWithSolid = false;
            animation.AddAnimationC("sleepy", 64, 64, 3, 18, Animation.LoopType.InfiniteLoop, 192, 0, 0, 0, null);
            // StartShop is the callback of the one-shot waking animation, so the menu opens only
            // after that animation finishes.
            animation.AddAnimationC("waking", 64, 64, 4, 6, Animation.LoopType.LoopOnce, 384, 0, 0, 0, StartShop);
            animation.AddAnimationC("awake", 64, 64, new Point[] { new Point(0, 128), new Point(1, 10) }, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            AddState("sleepy", UpdateSleepy);
            // Waking has an empty update, so no input is read until the animation callback fires.
            AddState("waking", () => { });
            AddState("awake", UpdateAwake);
            ChangeState("sleepy");
            shop = new Shop(0, position);
            shop.ShopDeactivated += ShopDeactivated;
            Sandbox.Self.AddObject(shop);
            SoundManager.CreateSound("Dormindo", "Content/Sound/Level 0/Dormindo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Acordando", "Content/Sound/Level 0/Acordando.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void Initialize() {
            // Moves this object to index 0 of the scene's object list before base initialization.
            Sandbox.Self.objList.Remove(this);
            Sandbox.Self.objList.Insert(0, this);

            base.Initialize();
        }
        public override void CalculateCollisionBounds() {
            // A 96 by 64 box centred horizontally on Position and extending downward from it, used
            // by UpdateSleepy to detect the hero.
            collisionBounds = new Rectangle(Position.intX() - 48, Position.intY(), 96, 64);
        }

        private void StartShop() {
            ChangeState("awake");
            SoundManager.PlaySceneSoundFX("Acordando", false);
            shop.ActivateShop();
        }
        private void UpdateSleepy() {
            // The sleeping sound plays only while the NPC is on screen and the animation counter
            // equals 2.
            if (animation.timeCounter == 2 && onScreen) {
                SoundManager.PlaySceneSoundFX("Dormindo", false);
            }
            if (Sandbox.Self.hero.collisionBounds.Intersects(collisionBounds) && Controller.IsSelectPressed()) {
                Sandbox.Self.hero.LockHero();
                Sandbox.Self.hero.Velocity = Vector2.Zero;
                ChangeState("waking");
            }
        }
        private void UpdateAwake() {
        }

        /// <summary>
        /// Clearing command buffers before returning to sleepy means UpdateSleepy starts with no
        /// buffered select press left over from leaving the menu.
        /// </summary>
        private void ShopDeactivated() {
            ChangeState("sleepy");
            Controller.ClearAllCommandBuffers();
            Sandbox.Self.hero.UnlockHero();
            Sandbox.Self.hero.TalkToNPC(false);
        }

        public override void Draw(SpriteBatch spriteBatch) {
            base.Draw(spriteBatch);
        }
    }
}
