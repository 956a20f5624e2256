/*
 * A treasure chest the hero opens by standing in its narrow interaction strip, facing the same way
 * as the chest, and pressing attack. Whether it is already open comes from a global save switch
 * read at construction. Opening sets a switch, puts the hero in an opening state and starts a
 * 63-frame open animation. Update watches that animation and, at frame 35, calls Open to spawn the
 * contents and grant achievements, then rests on the opened frame. A tooltip balloon fades in
 * while the hero overlaps the strip and fades out otherwise.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Core;
using MelneTia.Scenes;
using MelneTia.Engine.Core;

namespace MelneTia.Objects.GameObjects
{
    class SpecialChest : AnimatedObject
    {
        /// <summary>
        /// Set once the contents have spawned, or at load when the switch is already true; it keeps
        /// Open from running twice.
        /// </summary>
        public bool Opened;
        string _contents;
        Switch _openSwitch;
        TooltipBalloon _balloon;
        int _achievementID;
        bool _haveAchievement;

        Hero _heroRef;

        /// <summary>
        /// True as soon as the open animation starts, before Opened is set at frame 35.
        /// </summary>
        public bool OpeningOrOpen
        {
            get
            {
                if (Opened) return true;
                else return animation.Is("open") || animation.Is("opened");
            }
        }

        /// <summary>
        /// facingRight flips the sprite, contents picks a case in Open, and achievementID is
        /// granted in Open only when haveAchievement is true.
        /// </summary>
        public SpecialChest(bool facingRight, string contents, Vector2 position, string switchName, int achievementID, bool haveAchievement)
            : base(Loader.LoadTexture("Objects/chest_special", Loader.ContentGroup.LEVEL))
        {
            // The sprite sits 2 pixels below the given position.
            Position = position + new Vector2(0, 2);
            _contents = contents;
            _achievementID = achievementID;
            _haveAchievement = haveAchievement;

            // Frames are 128 by 110 pixels. idle and opened are single frames, open is the
            // 63-frame lid animation, and opened reads from sheet offset (768, 880).
            animation.AddAnimationC("idle", 128, 110, 1, 12, Animation.LoopType.FixedLastFrame, 0, 0);
            animation.AddAnimationC("open", 128, 110, 63, 3, Animation.LoopType.FixedLastFrame, 0, 0);
            animation.AddAnimationC("opened", 128, 110, 1, 6, Animation.LoopType.FixedLastFrame, 768, 880);

            animation.SetAnimation("idle", false);

            if (facingRight)
                animation.flip = SpriteEffects.FlipHorizontally;

            isSolid = false;
            collidesWithSolid = false;

            // An empty switch name is rejected because the chest's open state is stored under that
            // switch.
            if (switchName == "")
                throw new Exception("Unnamed Chest found");

            _openSwitch = Save.StageSave.saveInfo.globalSwitches.GetSwitch(switchName);

            // A chest already opened on an earlier visit starts on the opened frame and never runs
            // Open again.
            if (_openSwitch.value == true)
            {
                Opened = true;
                animation.SetAnimation("opened", false);
            }

            SoundManager.CreateSound("chest", "Content/Sound/All/chest.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            ignoresCollision = true;
        }

        /// <summary>
        /// The balloon starts invisible. The hero reference is cached here and reused every frame
        /// by VerifyHeroOpen, and the bounds are computed from the final position and flip.
        /// </summary>
        public override void Initialize()
        {
            _balloon = new TooltipBalloon(this, Core.KeyAction.Command.ATTACK, false);
            _balloon.alpha = 0;

            _heroRef = Sandbox.Self.hero;

            CalculateCollisionBounds();

            base.Initialize();
        }

        /// <summary>
        /// The interaction zone is a 6 by 40 strip 70 pixels down the sprite, at x+30, or at x+88
        /// for a flipped chest. For example, at Position (200, 100) unflipped the strip is (230,
        /// 170, 6, 40).
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            if (animation.flippedHorizontally)
                collisionBounds = new Rectangle(Position.intX() + 88, Position.intY() + 70, 6, 40);
            else
                collisionBounds = new Rectangle(Position.intX() + 30, Position.intY() + 70, 6, 40);
        }
 
        /// <summary>
        /// Called at the start of each Update. While the hero overlaps the strip, it handles the
        /// balloon prompt and the open input.
        /// </summary>
        public void VerifyHeroOpen()
        {
            if (_heroRef.collisionBounds.Intersects(collisionBounds))
            {
                // While the chest is still closed, a fully faded balloon is replaced with a fresh
                // one.
                if (animation.Is("idle") && _balloon.alpha <= 0)
                {
                    _balloon = new TooltipBalloon(this, Core.KeyAction.Command.ATTACK, false);
                    _balloon.alpha = 0;
                }

                // Adds 0.1 per frame against the 0.05 decay in Update, a net gain of 0.05, so the
                // balloon reaches full opacity after about 20 overlapping frames.
                if (animation.Is("idle") && _balloon.alpha < 1)
                    _balloon.alpha += 0.1f;

                // Opening needs the hero on the ground and with the same horizontal flip as the
                // chest.
                if (!Opened && _heroRef.OnGround && _heroRef.animation.flippedHorizontally == animation.flippedHorizontally)
                {
                    if (Controller.KeyPressed(KeyAction.Command.ATTACK))
                    {
                        // Prevents re-triggering while the hero is already in the opening state.
                        if (_heroRef.currentState.name == "openingChest") return;

                        // The switch is set at the press, before the contents spawn at frame 35.
                        SwitchManager.local.SetSwitch(_openSwitch.name, true);
                        _heroRef.ChangeState("openingChest", false);
                        // Advances the hero's animation right away so the new state takes effect
                        // this frame.
                        _heroRef.animation.Update();
                        animation.SetAnimation("open", false);
                        SoundManager.PlaySound("chest", false, ChannelGroupManager.SceneFX).setVolume(0.55f);
                    }
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            VerifyHeroOpen();

            //Edit balloon alpha!
            _balloon.Update(gameTime);
            // A constant fade of 0.05 per frame; VerifyHeroOpen outpaces it only while the hero
            // overlaps the strip.
            if( _balloon.alpha > 0)
                _balloon.alpha -= 0.05f;

            // Contents spawn at frame 35 of the open animation. The Opened check makes this happen
            // once, even if that frame lasts several updates.
            if (animation.Is("open") && animation.currentFrame == 35 && !Opened)
            {
                Open();
                Opened = true;
            }

            // After the last open frame, switches to the static opened frame.
            if (Opened && animation.Is("open") && animation.currentAnimation.isFinished)
                animation.SetAnimation("opened", false);

            base.Update(gameTime);
        }

        /// <summary>
        /// Spawns the item named by _contents in front of the chest at (Position.X + px, Position.Y
        /// + 94), wires its collect and touch callbacks, and adds it to the sandbox. A _contents
        /// value that matches no case spawns nothing.
        /// </summary>
        void Open()
        {
            Item item = null;
            // Horizontal item offset from the sprite's left edge is 68 for a flipped chest and 60
            // otherwise. For example, at Position (200, 100) unflipped the item spawns at (260,
            // 194).
            int px = animation.flippedHorizontally ? 68 : 60;

            switch (_contents)
            {
                // Collecting a heart piece raises both the current and total counters, refills HP
                // to maximum and shows the heart box.
                case "heartPiece":
                    item = new Item(Loader.LoadTexture("Objects/piece_heart", Loader.ContentGroup.LEVEL), _openSwitch.name, new Vector2(Position.X + px, Position.Y + 94));
                    item.glowColor = Color.Goldenrod;
                    item.OnCollect = delegate
                    {
                        Save.StageSave.saveInfo.heartPieces++;
                        Save.StageSave.saveInfo.totalHeartPieces++;
                        Sandbox.Self.hero.currentHP = Sandbox.Self.hero.maxHP;
                        Sandbox.Self.hud.heartBox.Show();
                    };

                    // Stays invisible until its touch callback sets alpha to 1 and applies the
                    // draw offset.
                    item.alpha = 0;
                    Sandbox.Self.AddObject(item);
                    item.OnTouch = delegate
                    {
                        item.drawOffset = new Vector2(-3, -15);
                        item.alpha = 1;
                    };
                    break;
                case "energyPiece":
                    item = new Item(Loader.LoadTexture("Objects/piece_energy", Loader.ContentGroup.LEVEL), _openSwitch.name, new Vector2(Position.X + px, Position.Y + 94));
                    item.glowColor = Color.Goldenrod;
                    item.OnCollect = delegate
                    {
                        Save.StageSave.saveInfo.energyPieces++;
                        Save.StageSave.saveInfo.totalEnergyPieces++;

                        Sandbox.Self.hero.energy = Sandbox.Self.hero.maxEnergy;
                        Sandbox.Self.hud.energyBox.Show();
                    };

                    Sandbox.Self.AddObject(item);
                    item.OnTouch = delegate
                    {
                        item.drawOffset = new Vector2(0, -15);
                        item.alpha = 1;
                    };
                    break;
                // Ability items grant their achievement when spawned, not when collected.
                // Collecting one sets its save flag and enables the ability on the hero.
                case "fireBall":
                    item = new FireballItem(_openSwitch.name, new Vector2(Position.X + px, Position.Y + 94));
                    item.name = "fireBall";

                    item.OnCollect = delegate
                    {
                        Save.StageSave.saveInfo.hasFireball = true;
                        Sandbox.Self.hero.isFireBallAvaible = true;
                    };

                    item.OnTouch = delegate
                    {
                        item.drawOffset = new Vector2(0, 4);
                    };

                    AchievementSystem.Achieve(18);
                    Sandbox.Self.AddObject(item);
                    break;
                case "invisPotion":
                    item = new InvisPotion(_openSwitch.name, new Vector2(Position.X + px, Position.Y + 94));

                    item.OnCollect = delegate
                    {
                        Save.StageSave.saveInfo.hasInvisPot = true;
                        Sandbox.Self.hero.isInvisibilityPotionAvaible = true;
                    };

                    item.OnTouch = delegate
                    {
                        item.drawOffset = new Vector2(-3, 0);
                    };

                    AchievementSystem.Achieve(19);
                    Sandbox.Self.AddObject(item);
                    break;
                case "shieldScroll":
                    item = new ShieldScroll(_openSwitch.name, new Vector2(Position.X + px, Position.Y + 94));
                    item.name = "shieldScroll";

                    item.OnCollect = delegate
                    {
                        Save.StageSave.saveInfo.hasShieldUpgrade = true;
                        Sandbox.Self.hero.isShieldUpgradeAvaible = true;
                    };

                    item.OnTouch = delegate
                    {
                        item.drawOffset = new Vector2(0, 4);
                    };

                    AchievementSystem.Achieve(20);
                    Sandbox.Self.AddObject(item);
                    break;
                case "dashScroll":
                    item = new DashScroll(_openSwitch.name, new Vector2(Position.X + px, Position.Y + 94));
                    item.name = "dashScroll";

                    item.OnCollect = delegate
                    {
                        Save.StageSave.saveInfo.hasDash = true;
                        Sandbox.Self.hero.isDashAvaible = true;
                    };

                    item.OnTouch = delegate
                    {
                        item.drawOffset = new Vector2(0, 4);
                    };

                    AchievementSystem.Achieve(21);
                    Sandbox.Self.AddObject(item);
                    break;
                case "jumpScroll":
                    item = new JumpScroll(_openSwitch.name, new Vector2(Position.X + px, Position.Y + 94));
                    item.name = "jumpScroll";

                    item.OnCollect = delegate
                    {
                        Save.StageSave.saveInfo.hasDoubleJump = true;
                        Sandbox.Self.hero.isDoubleJumpAvaible = true;
                    };

                    item.OnTouch = delegate
                    {
                        item.drawOffset = new Vector2(-2, -3);
                    };

                    AchievementSystem.Achieve(22);
                    Sandbox.Self.AddObject(item);
                    break;
                case "hookshot":
                    item = new HookshotItem(_openSwitch.name, new Vector2(Position.X + px, Position.Y + 94));
                    item.name = "hookshot";

                    item.OnCollect = delegate
                    {
                        Save.StageSave.saveInfo.hasHookshot = true;
                        Sandbox.Self.hero.isHookshotAvaible = true;

                    };

                    item.OnTouch = delegate
                    {
                        item.drawOffset = new Vector2(0, 4);
                        (item as HookshotItem).animation.alpha = 1;
                    };

                    AchievementSystem.Achieve(23);
                    Sandbox.Self.AddObject(item);
                    break;
                case "crossbow":
                    item = new CrossbowItem(_openSwitch.name, new Vector2(Position.X + px, Position.Y + 94));
                    item.name = "crossbow";

                    item.OnCollect = delegate
                    {
                        Save.StageSave.saveInfo.hasCrossbow = true;
                        Sandbox.Self.hero.isBoomerangAvaible = true;

                    };

                    item.OnTouch = delegate
                    {
                        item.drawOffset = new Vector2(2, 4);
                    };

                    AchievementSystem.Achieve(24);

                    Sandbox.Self.AddObject(item);
                    break;
            }

            // Heart and energy pieces skip the pickup. The hero enters the collecting state at
            // once, the item is marked collecting and moved to the centre of the hero's bounds
            // offset by (+1, -1), and its touch callback runs directly to make it visible. Other
            // items stay where they spawned.
            if (item != null)
            {
                if (_contents == "heartPiece" || _contents == "energyPiece")
                {
                    Hero hero = Sandbox.Self.hero;
                    hero.ChangeState("collectingItem", false);
                    hero.collectingItem = item;

                    SoundManager.PlaySound("ItemCollect", false, ChannelGroupManager.SceneFX);

                    item.collecting = true;
                    item.alpha = 1;
                    item.Position.X = Sandbox.Self.hero.collisionBounds.Center.X + 1;
                    item.Position.Y = Sandbox.Self.hero.collisionBounds.Center.Y - 1;

                    if(item.OnTouch != null)
                        item.OnTouch();
                }
            }

            // The chest's own achievement is granted whether or not _contents matched a case.
            if( _haveAchievement )
                AchievementSystem.Achieve(_achievementID);
        }


        /// <summary>
        /// Creates one coin near the chest's left side with a random velocity. A value of 25 uses
        /// skin G, 10 uses M, and any other value uses the empty skin.
        /// </summary>
        void SpawnCoins(int value)
        {
            string skin = "";
            if (value == 25) skin = "G";
            if (value == 10) skin = "M";

            Coin c = new Coin(true, skin);

            // The spawn offset is (15, 12) for a flipped chest and (25, 12) otherwise.
            if (animation.flippedHorizontally)
                c.Position = Position + new Vector2(15, 12);
            else
                c.Position = Position + new Vector2(25, 12);

            c.Velocity = RNG.NextVector2(-2.5f, 2.5f, -5f, -2.5f);
            Sandbox.Self.AddObject(c);
        }

        /// <summary>
        /// Draws only the animation, without calling base.Draw, and hides the balloon during
        /// cutscenes.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.Draw(spriteBatch, Position);
            if (CutSceneManager.onCutScene == false)
                _balloon.Draw(spriteBatch);
        }
    }
}
