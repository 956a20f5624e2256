/*
 * An NPC that sleeps until the hero stands in its bounds and presses select, then plays a one-shot
 * waking animation whose end callback opens the Shop created in the constructor. When the shop
 * raises ShopDeactivated, the keeper goes back to sleep and the hero is released. The hero is
 * locked when waking starts and is unlocked only from that event, so control returns only when the
 * shop raises it.
 */
using System.Collections.Generic;
using MelneTia.Core;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.NPCs
{
    class Shopkeeper2 : Character
    {
        //===========================================
        // Atributos
        //===========================================
        private Shop shop;
        //===========================================
        // Construtores
        //===========================================
        public Shopkeeper2(Vector2 position)
            : base(Loader.LoadTexture("NPCs/shopkeeper2", Loader.ContentGroup.LEVEL))
        {
            // The keeper is placed 16 pixels right of the given point, while the shop is created
            // at the unshifted point.
            Position = position + new Vector2(16, 0);
            ApplyGravity = false;
            collidesWithSolid = false;
            
            animation.AddAnimationC("sleepy", 64, 64, new Point[] { new Point(0, 128), new Point(1, 10), new Point(2, 10) }, Animation.LoopType.InfiniteLoop, 128, 0);
            // StartShop is the callback of this LoopOnce animation, so the shop opens only when
            // the waking animation finishes.
            animation.AddAnimationC("waking", 64, 64, 1, 6, Animation.LoopType.LoopOnce, 0, 0, 0, 0, StartShop);
            animation.AddAnimationC("awake", 64, 64, new Point[] { new Point(0, 128), new Point(1, 10) }, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("FakeAwake", 64, 64, new Point[] { new Point(0, 128), new Point(1, 10) }, Animation.LoopType.InfiniteLoop);

            AddState("sleepy", UpdateSleepy);
            AddState("waking", () => { });
            AddState("awake", UpdateAwake);
            AddState("FakeAwake", () => { });

            ChangeState("sleepy");

            // The shop is added to the scene here in the constructor, before Initialize moves the
            // keeper to the front of objList.
            shop = new Shop(1, position);
            shop.ShopDeactivated += ShopDeactivated;

            MelneTia.Scenes.Sandbox.Self.AddObject(shop);

            SoundManager.CreateSound("Dormindo", @"Content/Sound/Level 0/Dormindo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Acordando", @"Content/Sound/Level 0/Acordando.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void Initialize()
        {
            //The shopkeeper must be before all objects
            Sandbox.Self.objList.Remove(this);
            // Removing before inserting keeps the keeper in objList exactly once.
            Sandbox.Self.objList.Insert(0, this);

            base.Initialize();
        }

        //===========================================
        // Colisões
        //===========================================
        public override void CalculateCollisionBounds()
        {
            // The bounds are 96 wide, centered on X, and extend 64 down from Position. At (200,
            // 100) they cover x 152 to 248 and y 100 to 164.
            collisionBounds = new Rectangle(Position.intX() - 48, Position.intY(), 96, 64);
        }
        //===========================================
        // Métodos Internos
        //===========================================
        void StartShop()
        {
            SoundManager.PlaySceneSoundFX("Acordando", false);

            ChangeState("awake");
            shop.ActivateShop();
        }

        void UpdateSleepy()
        {
            // The snore sound plays only on an update where the animation counter equals 2 and the
            // keeper is on screen.
            if (animation.timeCounter == 2 && onScreen)
            {
                SoundManager.PlaySceneSoundFX("Dormindo", false);
            }

            if (Sandbox.Self.hero.collisionBounds.Intersects(collisionBounds) && Controller.IsSelectPressed())
            {
                // The hero is locked and stopped so they stay in place while the waking animation
                // plays.
                Sandbox.Self.hero.LockHero();
                Sandbox.Self.hero.Velocity = Vector2.Zero;
                ChangeState("waking");
            }
        }

        void UpdateAwake()
        {
        }

        void ShopDeactivated()
        {
            ChangeState("sleepy");
            // Buffered commands are cleared before the hero regains control and leaves the NPC
            // conversation.
            Controller.ClearAllCommandBuffers();
            Sandbox.Self.hero.UnlockHero();
            Sandbox.Self.hero.TalkToNPC(false);
        }
        //===========================================
        // Draw
        //===========================================
        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}
