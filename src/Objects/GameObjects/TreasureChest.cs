/*
 * A chest that opens when the hero, on the ground and facing the same way as the chest, presses
 * attack while touching it. OnCollide starts the ten-entry "open" animation. Update waits for it
 * to finish, spawns the contents once and sets a stage switch. When that switch is already true at
 * construction, the chest starts opened. Contents are either "gold", spilled as coins worth 25, 10
 * and 1, or the name of a ConsumableItem.ItemType, spawned as a potion. Any other string spawns
 * nothing.
 */
using MelneTia.Core;
using MelneTia.Objects.Consumables;
using static MelneTia.Save;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MelneTia.Objects.GameObjects
{
    class TreasureChest : AnimatedObject
    {
        public bool opened = false;
        private string contents;
        private int ammount;
        private Switch openSwitch = null;

        public TreasureChest(bool facingRight, string contents, int ammount, Vector2 position, string switchName) : base(Loader.LoadTexture("Objects/chest", Loader.ContentGroup.LEVEL))
        {
            // The sprite is drawn 2 pixels below the given position.
            this.Position = position + new Vector2(0, 2);
            this.contents = contents;
            this.ammount = ammount;

            this.animation.AddAnimationC("idle", 60, 38, 1, 12, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0);
            // The frame list holds frame 0 for four entries before the lid frames 1 to 6 play.
            this.animation.AddAnimationC("open", 60, 38, new int[] { 0, 0, 0, 0, 1, 2, 3, 4, 5, 6 }, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0);

            this.animation.SetAnimation("idle", false);

            if (facingRight)
            {
                this.animation.flip = SpriteEffects.FlipHorizontally;
            }

            this.isSolid = false;
            this.collidesWithSolid = false;

            this.openSwitch = SwitchManager.stage.GetSwitch(switchName);

            // An already-set switch marks the chest opened, so Update never spawns its contents
            // again.
            if (openSwitch.value)
            {
                opened = true;
                animation.SetAnimation("open", false);
            }

            SoundManager.CreateSound("chest", "Content/Sound/All/chest.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void CalculateCollisionBounds()
        {
            // The 36x38 box sits at +28 when flipped and -4 otherwise, so it covers the chest's
            // front on either facing.
            if (this.animation.flippedHorizontally)
            {
                this.collisionBounds = new Rectangle(Position.intX() + 28, Position.intY(), 36, 38);
            }
            else
            {
                this.collisionBounds = new Rectangle(Position.intX() - 4, Position.intY(), 36, 38);
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is Hero)
            {
                var hero = (otherObject as Hero);

                // Facing must match: the hero's flip has to equal the chest's flip.
                if (!opened && hero.OnGround && hero.animation.flippedHorizontally == animation.flippedHorizontally && Controller.KeyPressed(KeyAction.Command.ATTACK))
                {
                    // This stops a second attack press from re-triggering while the hero is
                    // already opening a chest.
                    if (hero.currentState.name == "openingChest")
                        return;

                    hero.ChangeState("openingChest", false);

                    // The hero's animation is advanced once, immediately after the state change.
                    hero.animation.Update();

                    this.animation.SetAnimation("open", false);

                    SoundManager.PlaySound("chest", false, ChannelGroupManager.SceneFX).setVolume(0.55f);
                }
            }

            base.OnCollide(otherObject);
        }

        public override void Update(GameTime gameTime)
        {
            // Contents spawn only after the "open" animation finishes, and only once, because
            // opened is set right after.
            if (!opened && this.animation.Is("open") && this.animation.currentAnimation.isFinished)
            {
                Open();
                opened = true;

                if (openSwitch != null)
                {
                    openSwitch.value = true;
                }
            }

            base.Update(gameTime);
        }

        private void Open()
        {
            switch (contents)
            {
                case "gold":
                    // The amount is broken down greedily into coins: 37 gives one 25, one 10 and
                    // two 1s, four coins in all.
                    while (ammount >= 25)
                    {
                        SpawnCoins(25);
                        ammount -= 25;
                    }

                    while (ammount >= 10)
                    {
                        SpawnCoins(10);
                        ammount -= 10;
                    }

                    while (ammount > 0)
                    {
                        SpawnCoins(1);
                        ammount--;
                    }

                    break;
                default:
                    ConsumableItem.ItemType itemType;
                    // TryParse matches enum names such as "HP_S"; strings that don't parse spawn
                    // nothing.
                    if (Enum.TryParse(contents, out itemType))
                    {
                        var pos = Position;
                        // The potion spawns at a facing-dependent offset near the chest opening.
                        if (this.animation.flippedHorizontally)
                        {
                            pos = Position + new Vector2(15, 20);
                        }
                        else
                        {
                            pos = Position + new Vector2(25, 20);
                        }

                        var item = new ConsumableItem(itemType, pos);
                        Sandbox.Self.AddObject(item);
                    }
                    break;
            }
        }

        private void SpawnCoins(int value)
        {
            // A value of 25 gets "G", 10 gets "M", and anything else keeps the empty name.
            String name = "";
            if (value == 25)
                name = "G";
            if (value == 10)
                name = "M";

            var coin = new Coin(true, name);
            // The coin starts at a facing-dependent offset that matches the potion spawn, 8 pixels
            // higher.
            if (this.animation.flippedHorizontally)
            {
                coin.Position = Position + new Vector2(15, 12);
            }
            else
            {
                coin.Position = Position + new Vector2(25, 12);
            }
            
            // Both Y bounds are negative, so each coin is launched upward with a random sideways
            // spread.
            coin.Velocity = RNG.NextVector2(-2.5f, 2.5f, -5f, -2.5f);
            Sandbox.Self.AddObject(coin);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Only the animation is drawn, at Position; base.Draw is not called.
            this.animation.Draw(spriteBatch, Position);
        }
    }
}
