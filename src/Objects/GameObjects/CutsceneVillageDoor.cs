/*
 * Runs a village door that opens a stage-select overlay and then sends the hero to the chosen
 * stage. When the hero touches the door and presses up after recently standing on ground,
 * OnCollide checks SteamManager availability and a key switch in Save.CurrentSave, locks the hero
 * and adds a CustomFaseSumario overlay. The overlay reads act and world switches to draw icons,
 * moves a cursor among them, and calls back into the door with CancelSelection or ChooseStage.
 * ChooseStage starts the transition that Update runs: the hero fades, the door opens, then closes,
 * the game is saved and Scenes.Sandbox.Self is told which stage and world to load.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;
using MelneTia.Engine;

namespace MelneTia.Objects.GameObjects
{
    class CutsceneVillageDoor : AnimatedObject
    {
        /// <summary>
        /// Set by ChooseStage; while true, every Update lowers the hero's alpha and checks whether
        /// to leave the scene.
        /// </summary>
        public bool transitioning = false;

        /// <summary>
        /// The overlay's cursor index: -1 for the video slot, 0 to 2 for acts, 3 for the boss slot.
        /// </summary>
        private int selectedStage;

        /// <summary>
        /// Kept so that holding the door only ever shows one missing-key textbox until that textbox
        /// is killed.
        /// </summary>
        Textbox textbox;

        private int killMeCounter;
        private bool killMe;

        public CutsceneVillageDoor(Rectangle area) : base(Loader.LoadTexture("Levels/0/porta"))
        {
            animation.AddAnimationC("idle", 96, 96, 1, 6, Core.Animation.LoopType.FixedLastFrame);
            animation.AddAnimationC("opening", 96, 96, 5, 6, Core.Animation.LoopType.FixedLastFrame);
            // The frame list holds frame 4 for twelve steps and then plays 3, 2, 1, 0, reversing
            // the opening; Reset returns the door to idle when it finishes.
            animation.AddAnimationC("closing", 96, 96, new int[] { 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 3, 2, 1, 0 }, 6, Core.Animation.LoopType.FixedLastFrame, onFinishAnimation: Reset);
            animation.SetAnimation("idle", false);

            // Shrinks the rectangle by 6 pixels on each side horizontally, so a 96-wide area
            // becomes 84 wide; height is unchanged.
            area.Inflate(-6, 0);

            this.collisionBounds = area;

            SoundManager.CreateSound("Porta", "Content/Sound/Level 0/Porta.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            // These menu sounds are also played by CustomFaseSumario, which does not register them
            // itself.
            SoundManager.CreateSound("Selection", "Content/Sound/Hud/Selection.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Nope", "Content/Sound/Hud/Nope.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Confirm 1", "Content/Sound/Hud/Confirm 1.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Confirm 2", "Content/Sound/Hud/Confirm 2.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Cancel", "Content/Sound/Hud/Cancel.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        /// <summary>
        /// Empty so the base computation does not run for this door and collisionBounds stays the
        /// rectangle set in the constructor.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
        }

        public void OpenPorta()
        {
            SoundManager.PlaySceneSoundFX("Porta", false).setVolume(0.5f);
            this.animation.SetAnimation("opening", false);
        }

        public void ClosePorta()
        {
            this.animation.SetAnimation("closing", false);
        }

        public override void Update(GameTime gameTime)
        {
            if (this.transitioning)
            {
                // With alpha starting at 1, the 0.01 steps reach -0.2 after about 120 updates, so
                // the door stays open for a while after the hero has fully vanished.
                Scenes.Sandbox.Self.hero.IgnoreHeroBlink = true;
                Scenes.Sandbox.Self.hero.animation.alpha -= 0.01f;
                // The animation-name checks make this block run once: after ClosePorta the door is
                // closing and then idle, so later updates skip it.
                if (Scenes.Sandbox.Self.hero.animation.alpha <= -0.2f && animation.currentAnimation.name != "closing" && animation.currentAnimation.name != "idle")
                {
                    this.ClosePorta();
                    // CurrentSave is replaced by StageSave before writing, so StageSave's data is
                    // what gets saved.
                    Save.CurrentSave = Save.StageSave;
                    Save.SaveGame();

                    // Index 3 is the boss slot; it reuses stage 3 but starts at checkpoint 2. Any
                    // value outside -1 to 3 leaves the stage fields unchanged.
                    switch (this.selectedStage)
                    {
                        case -1://Prólogo
                            Scenes.Sandbox.Self.nextStage = -5;
                            Scenes.Sandbox.Self.nextWorld = -5;
                            Scenes.Sandbox.Self.checkPoint = 0;

                            Scenes.Sandbox.Self.changingStage = true;
                            Scenes.Sandbox.Self.drawAlpha = -6;
                            break;
                        case 0:
                            Scenes.Sandbox.Self.nextStage = 1;
                            Scenes.Sandbox.Self.nextWorld = 9;
                            Scenes.Sandbox.Self.checkPoint = 0;

                            Scenes.Sandbox.Self.changingStage = true;
                            Scenes.Sandbox.Self.drawAlpha = -6;
                            break;
                        case 1:
                            Scenes.Sandbox.Self.nextStage = 2;
                            Scenes.Sandbox.Self.nextWorld = 9;
                            Scenes.Sandbox.Self.checkPoint = 0;

                            Scenes.Sandbox.Self.changingStage = true;
                            Scenes.Sandbox.Self.drawAlpha = -6;
                            break;
                        case 2:
                            Scenes.Sandbox.Self.nextStage = 3;
                            Scenes.Sandbox.Self.nextWorld = 9;
                            Scenes.Sandbox.Self.checkPoint = 0;

                            Scenes.Sandbox.Self.changingStage = true;
                            Scenes.Sandbox.Self.drawAlpha = -6;
                            break;
                        case 3:
                            Scenes.Sandbox.Self.nextStage = 3;
                            Scenes.Sandbox.Self.nextWorld = 9;
                            Scenes.Sandbox.Self.checkPoint = 2;

                            Scenes.Sandbox.Self.changingStage = true;
                            Scenes.Sandbox.Self.drawAlpha = -6;
                            break;
                    }
                }
            }
            base.Update(gameTime);
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Contains(true) accepts the press if the hero was on ground in any recorded past
            // frame, not only the current one.
            if (otherObject is Hero && Core.Controller.KeyPressed(Core.KeyAction.Command.UP) && Scenes.Sandbox.Self.hero.heroOnGroundInThePast.Contains(true))
            {
                if (SteamManager.ALendaDosMortosAvaiable == false)
                {
                    SteamManager.OfferBuyDLCLendaDosMortos();
                    return;
                }

                // Beating act 1 of world 9 grants the key switch for good, since it is set true
                // and never cleared here.
                if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("act91Beaten").value)
                    Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("HeroiTemChaveDLCMortos", true);

                bool hasKey = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("HeroiTemChaveDLCMortos").value;
                if (hasKey == false)
                {
                    string missingKeytext = LanguageManager.GetHUDString("LDM_missing_key");

                    if (textbox == null || textbox.kill)
                    {
                        textbox = new Textbox(missingKeytext, "Left", false, 4)
                        {
                            Position = this.Position
                        };
                        // Places the textbox 80 pixels above the door before centering it.
                        textbox.Position.Y -= 80;
                        textbox.CenterTextbox();
                        Scenes.Sandbox.Self.AddObject(textbox);
                    }
                    return;
                }

                Hero hero = otherObject as Hero;
                // A locked, dead or hookshotting hero cannot open the overlay.
                if (hero.currentState.name == "idle_locked")
                {
                    return;
                }

                if (hero.currentHP <= 0)
                {
                    return;
                }

                if (hero.currentState.name.Contains("hookshot"))
                {
                    return;
                }

                // The hero stays locked until the overlay calls ChooseStage or CancelSelection,
                // which both unlock it.
                hero.LockHero();
                hero.Velocity.Y = 0f;

                // Three acts of world 9, drawn up and left of the hero; passing this door lets the
                // overlay call back.
                Scenes.Sandbox.Self.AddObject(new CustomFaseSumario(3, 9, hero.Position + new Vector2(-30, -60), this));
            }
            base.OnCollide(otherObject);
        }

        public void ChooseStage(int stage)
        {
            this.selectedStage = stage;
            Scenes.Sandbox.Self.hero.UnlockHero();
            transitioning = true;
            Scenes.Sandbox.Self.hero.Velocity = Vector2.Zero;
            Scenes.Sandbox.Self.hero.ChangeState("walkingIn", false);
            // Snaps the hero back to its previous position before walking in, undoing the last
            // frame's movement.
            Scenes.Sandbox.Self.hero.Position = Scenes.Sandbox.Self.hero.previousPosition;
            Scenes.Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;
            OpenPorta();
        }

        public void CancelSelection()
        {
            Scenes.Sandbox.Self.hero.UnlockHero();
        }

        /// <summary>
        /// Finish callback of the closing animation.
        /// </summary>
        private void Reset()
        {
            animation.SetAnimation("idle", false);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            this.animation.Draw(spriteBatch, Position);
        }
    }

    /// <summary>
    /// Stage-select overlay: a row of act icons with note icons beneath, a boss icon after them and
    /// an optional video icon before them, plus a cursor that the player moves and confirms.
    /// </summary>
    class CustomFaseSumario : Object2D
    {
        /// <summary>
        /// Incremented at the end of the constructor so it also counts the boss slot; numAtos - 1
        /// is the last selectable index.
        /// </summary>
        int numAtos;
        List<Object2D> listObjects;
        Vector2 position;

        Core.Animation cursor, cursorSelect;
        Vector2 cursorPosition;

        int currentSelection;

        Switch worldBeaten;
        int world;

        bool animating;

        int countChangeLevel = 0;

        /// <summary>
        /// One switch per act followed by the world switch, so index i matches selection i, boss
        /// included.
        /// </summary>
        List<Switch> actsBeaten;

        bool selected;

        CutsceneVillageDoor door;

        public CustomFaseSumario(int numAtos, int world, Vector2 position, CutsceneVillageDoor door) : base(null)
        {
            this.world = world;
            this.numAtos = numAtos;
            this.position = position;
            this.door = door;
            spriteLayer = 4;

            listObjects = new List<Object2D>();
            currentSelection = 0;

            actsBeaten = new List<Switch>();

            worldBeaten = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("world" + world + "Beaten");

            if (Scenes.Menu.LoadVideo)
                listObjects.Add(new Object2D(Loader.LoadTexture("Mapa/icone_video_vazio")) { Position = this.position + new Vector2(-23, 12) });

            for (int i = 0; i < numAtos; i++)
            {
                Switch actBeaten = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("act" + world + (i + 1) + "Beaten");
                actsBeaten.Add(actBeaten);

                // An act is drawn at full alpha if it or the act before it is beaten, or it is the
                // first; with act 1 beaten and act 2 not, act 3 is drawn at 0.6.
                bool previousBeaten = (actsBeaten[i].value || actsBeaten[i != 0 ? i - 1 : 0].value || i == 0);

                string peste = actBeaten.value ? "_azul" : "_vazio";
                // Icons are 23 pixels apart; a beaten act uses the blue texture, others the empty
                // one.
                listObjects.Add(new Object2D(Loader.LoadTexture("Mapa/icone_" + (i + 1) + peste)) { Position = this.position + new Vector2(23 * i, 0), alpha = previousBeaten ? 1 : .6f });

                string notaPeste = "_amarela";

                // The note icon is yellow only if all three switches are true, e.g. F9A2MN0,
                // F9A2MN1 and F9A2MN2 for world 9, act 2.
                for (int j = 0; j < 3; j++)
                {
                    if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("F" + world + "A" + (i + 1) + "MN" + j).value == false)
                    {
                        notaPeste = "_vazia";
                        break;
                    }
                }

                // Act 3 of world 7 always shows the yellow note regardless of its switches.
                if (world == 7 && i == 2)
                {
                    notaPeste = "_amarela";
                }

                listObjects.Add(new Object2D(Loader.LoadTexture("Mapa/icone_nota" + notaPeste)) { Position = this.position + new Vector2(23 * i, 23), alpha = previousBeaten ? 1 : .6f });
            }

            var boss = new Object2D(Loader.LoadTexture("Mapa/boss_" + (worldBeaten.value ? "azul" : "vazio")));
            // The boss sits after the last act, halfway between the icon and note rows.
            boss.Position = this.position + new Vector2(23 * numAtos, 12);
            // Last() is read before the world switch is appended, so it is the final act; numAtos
            // must be at least 1 or Last() throws.
            boss.alpha = actsBeaten.Last().value ? 1 : .6f;
            listObjects.Add(boss);

            actsBeaten.Add(worldBeaten);

            cursor = new Core.Animation(Loader.LoadTexture("Mapa/cursor"));
            cursor.AddAnimationC("idle", cursor.spriteSheet.Width / 6, cursor.spriteSheet.Height, new int[] { 0, 0, 0, 0, 0, 1, 2, 3, 4, 5 }, 6, Core.Animation.LoopType.InfiniteLoop);
            cursor.AddAnimationC("enfiando", cursor.spriteSheet.Width / 6, cursor.spriteSheet.Height, new int[] { 0 }, 6, Core.Animation.LoopType.InfiniteLoop);

            cursor.SetAnimation("idle", false);

            cursorSelect = new Core.Animation(Loader.LoadTexture("Mapa/cursor select"));
            cursorSelect.AddAnimationC("idle", cursorSelect.spriteSheet.Width / 4, cursorSelect.spriteSheet.Height / 5, 20, 2, Core.Animation.LoopType.InfiniteLoop);
            cursorSelect.AddAnimationC("enfiando", cursorSelect.spriteSheet.Width / 4, cursorSelect.spriteSheet.Height / 5, 20, 2, Core.Animation.LoopType.FixedLastFrame, -1);
            cursorSelect.SetAnimation("idle", false);

            // Frames are width/6 wide, so width/12 is half a frame: the cursor is anchored at its
            // bottom center.
            cursor.origin.X = cursor.spriteSheet.Width / 12;
            cursor.origin.Y = cursor.spriteSheet.Height;

            cursorSelect.origin = cursor.origin;

            cursorPosition = this.position;
            // The cursor starts 8 pixels above the icon row and drops toward the note row after
            // confirming.
            cursorPosition.Y -= 8;

            this.numAtos++;
        }

        public override void Update(GameTime gameTime)
        {
            // Only one cursor animates at a time: after confirming, cursor is no longer idle and
            // cursorSelect runs its one-shot animation.
            if (cursor.currentAnimation.name == "idle")
                cursor.Update();
            else
                cursorSelect.Update();

            for (int i = 0; i < listObjects.Count(); i++)
            {
                listObjects[i].Update(gameTime);
            }

            if (!animating)
            {
                if (Core.Controller.KeyPressed(Core.KeyAction.Command.RIGHT))
                {
                    // Moving right is allowed only from the video slot or from a beaten act, so
                    // the cursor cannot pass the first unbeaten act; the Min clamps at the boss
                    // slot.
                    if (currentSelection == -1 || actsBeaten[currentSelection].value)
                    {
                        currentSelection = MathHelper.Min(++currentSelection, numAtos - 1);
                        SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(.45f);
                    }
                }

                if (Core.Controller.KeyPressed(Core.KeyAction.Command.LEFT))
                {
                    // The lower bound is -1 only when the video icon exists.
                    currentSelection = MathHelper.Max(--currentSelection, Scenes.Menu.LoadVideo ? -1 : 0);
                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(.45f);
                }

                // Matches icon spacing; selection -1 gives position.X - 22, next to the video icon
                // at -23.
                cursorPosition.X = position.X + (23 * currentSelection) + 1;

                if (Core.Controller.IsSelectPressed())
                {
                    animating = true;
                    this.cursor.SetAnimation("enfiando", false);
                    this.cursorSelect.SetAnimation("enfiando", false);
                    SoundManager.PlaySound("Confirm 1", false, ChannelGroupManager.GlobalSound).setVolume(.45f);
                }

                // Cancel only unlocks the hero; the door's transition is not started.
                if (Core.Controller.IsBackPressed())
                {
                    door.CancelSelection();
                    kill = true;
                    SoundManager.PlaySound("Cancel", false, ChannelGroupManager.GlobalSound).setVolume(.45f);
                }

            }
            else
            {
                // Steps the cursor down toward position.Y + 23 with a step argument of 6.
                cursorPosition.Y = cursorPosition.Y.StepTowards(position.Y + 23, 6);

                // When the one-shot select animation finishes, the index is handed to the door,
                // whose switch maps it to a stage.
                if (cursorSelect.animationEnded)
                {
                    door.ChooseStage(currentSelection);
                    this.kill = true;
                }
            }

        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < listObjects.Count(); i++)
            {
                listObjects[i].Draw(spriteBatch);
            }

            // Both cursors are drawn after the icons so they appear on top.
            cursor.Draw(spriteBatch, cursorPosition);
            cursorSelect.Draw(spriteBatch, cursorPosition);
        }
    }
}
