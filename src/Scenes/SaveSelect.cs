/*
 * Runs the save-slot screen, where a sword cursor moves over three slot rows and a bottom row, and
 * a choice loads a slot, returns to the main menu or starts deleting a slot. Update is a small
 * state machine over selectedSave, fourthOption, isDeleting and confirmationWindowOpen.
 * DetermineSwordPosition turns that state into a cursor position and colour, and Draw renders
 * everything into the scene's render target. Loading a slot prepares the current and stage saves
 * and picks the next scene once the transition out ends.
 */
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.HUD;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes.SubMenus;
using static MelneTia.HeroGame;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MelneTia.Scenes
{
    class SaveSelect : SceneBaseSubMenu
    {
        /// <summary>
        /// One button per save slot; a button is rebuilt after its slot is wiped so that it shows
        /// the empty save.
        /// </summary>
        private SaveSelectButton[] buttons = new SaveSelectButton[3];
        /// <summary>
        /// Cursor row: 0 to 2 are the slots and 3 is the bottom row; the index is also passed on as
        /// the save slot number.
        /// </summary>
        private int selectedSave = 0;

        private Texture2D bgSubMenu, header, extraBG;

        /// <summary>
        /// While confirmationWindowOpen is set, all input goes to the delete confirmation;
        /// confirmationOption true is the left answer, fourthOption picks the right half of the
        /// bottom row, and _backSelected stops input after leaving.
        /// </summary>
        private bool confirmationWindowOpen;
        private bool confirmationOption;
        private bool fourthOption;
        private bool isDeleting;
        private bool _backSelected;

        private Animation sword;
        private Vector2 pos = new Vector2(300, 300);
        /// <summary>
        /// swordOffset is added to swordPosition at draw time; for slot 1, (448, 159) plus (-9, 10)
        /// draws at (439, 169).
        /// </summary>
        private Vector2 swordPosition, swordOffset;

        private Object2D btnTexture, confirmationWindow;

        public override void Start(params int[] parameters)
        {
            base.Start(parameters);
            _backSelected = false;

            for (int i = 0; i < 3; i++)
            {
                buttons[i] = new SaveSelectButton(i);
            }

            bgSubMenu = Loader.LoadTexture("Menu/Save/saves_bg");

            header = Loader.LoadLanguageDependentTexture("Menu/Save/saves_head");

            extraBG = Loader.LoadTexture("Menu/Save/saves_botoes_selecao");

            btnTexture = new Object2D(Loader.LoadLanguageDependentTexture("Menu/Save/saves_botoes"));
            btnTexture.Position = new Vector2(555, 266);

            swordPosition = Vector2.Zero;
            sword = new Animation(Loader.LoadTexture("Mapa/cursor"));
            // Each frame is a sixth of the sheet's width, so the sheet holds six frames in a row;
            // idle holds frame 0 for five steps and then plays frames 1 to 5.
            sword.AddAnimationC("idle", (sword.spriteSheet.Width / 6), sword.spriteSheet.Height,
                        new[] { 0, 0, 0, 0, 0, 1, 2, 3, 4, 5 }, 6, Animation.LoopType.InfiniteLoop);
            sword.AddAnimationC("enfiando", (sword.spriteSheet.Width / 6), sword.spriteSheet.Height,
                        new[] { 0 }, 6, Animation.LoopType.InfiniteLoop);
            sword.SetAnimation("idle", false);
            sword.rotation = MathHelper.ToRadians(-90);
            swordOffset = new Vector2(-9, 10);

            confirmationWindow = new Object2D(Loader.LoadLanguageDependentTexture("Pause/Confirm/caixa_pagina_save"));
            confirmationWindow.Position = new Vector2(532, 160);

            // The four HUD sounds are registered here, non-looping and 2D, so later PlaySound
            // calls can find them by name.
            SoundManager.CreateSound("Selection", "Content/Sound/Hud/Selection.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Confirm 1", "Content/Sound/Hud/Confirm 1.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Confirm 2", "Content/Sound/Hud/Confirm 2.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Cancel", "Content/Sound/Hud/Cancel.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            selectedSave = 0;
        }

        public override void Update(GameTime gameTime)
        {
            // The sword animation and the base scene keep updating before any early return, so the
            // cursor keeps animating while leaving or during a menu transition.
            sword.Update();

            base.Update(gameTime);

            if (_backSelected)
                return;

            // No input is read while the menu itself is transitioning.
            if (Menu.GetMenuState() == Menu.MenuState.TRANSITIONING) return;

            if (confirmationWindowOpen)
            {
                // Inside the confirmation window, left and right choose between the two answers,
                // and DetermineSwordPosition moves the cursor to x 436 or x 529.
                if (Controller.KeyPressed(KeyAction.Command.LEFT))
                {
                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                    confirmationOption = true;
                }

                if (Controller.KeyPressed(KeyAction.Command.RIGHT))
                {
                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                    confirmationOption = false;
                }

                if (Controller.IsSelectPressed())
                {
                    // Confirming overwrites the slot with an empty save and replaces its button so
                    // that the preview updates.
                    if (confirmationOption)
                    {
                        SoundManager.PlaySound("Confirm 2", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                        Save.CreateEmptySave(selectedSave);
                        buttons[selectedSave] = new SaveSelectButton(selectedSave);
                        isDeleting = false;
                        confirmationWindowOpen = false;
                    } else
                    {
                        SoundManager.PlaySound("Cancel", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                        confirmationWindowOpen = false;
                    }
                }

                // Back closes the window and resets the answer to the right-hand choice.
                if (Controller.IsBackPressed())
                {
                    SoundManager.PlaySound("Cancel", false, ChannelGroupManager.GlobalSound).setVolume(0.55f);
                    confirmationWindowOpen = false;
                    confirmationOption = false;
                    isDeleting = false;
                }

                DetermineSwordPosition();

                // Returning here keeps the window's keys from also moving the slot cursor.
                return;
            }

            DetermineSwordPosition();
            // DOWN stops at 3 and UP stops at 0; only an actual change of row plays the selection
            // sound.
            if (Controller.KeyPressed(KeyAction.Command.DOWN))
                if (selectedSave < 3)
                {
                    selectedSave++;
                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                }

            if (Controller.KeyPressed(KeyAction.Command.UP))
                if (selectedSave > 0)
                {
                    selectedSave--;
                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                }

            // On the bottom row, either horizontal key toggles between its two halves.
            if (selectedSave == 3)
            {
                if (Controller.KeyPressed(KeyAction.Command.LEFT) || Controller.KeyPressed(KeyAction.Command.RIGHT))
                {
                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                    fourthOption = !fourthOption;
                }
            }

            if (Controller.IsSelectPressed())
            {
                // Between(0, 2) separates the slot rows from the bottom row at index 3.
                if (selectedSave.Between(0, 2))
                    if (!isDeleting)
                    {
                        SoundManager.PlaySound("Confirm 1", false, ChannelGroupManager.GlobalSound).setVolume(0.7f);

                        // The chosen slot is loaded as the current save, and the stage save gets
                        // its own copy of the save info through Clone, so both start equal; both
                        // are then tagged with the slot number.
                        Save.LoadGame(selectedSave);
                        Save.StageSave = new Save(selectedSave);
                        Save.StageSave.saveInfo = Save.CurrentSave.saveInfo.Clone();
                        // Setting transitioningOut starts the scene's exit; the callback below
                        // runs when that exit finishes.
                        SceneManager.current.transitioningOut = true;
                        ControllToolTip.Hide();
                        Save.StageSave.saveSlot = selectedSave;
                        Save.CurrentSave.saveSlot = selectedSave;
                        
                        AchievementSystem.CheckPreviousAchievements(Save.CurrentSave);

                        // The next scene is chosen when the transition ends, from switches in the
                        // loaded save. If world8Beaten and playedPrincesaNewGame are both false,
                        // the latter is set and saved, and the game goes to StageLoading when
                        // Menu.LoadVideo is set or to Map otherwise. A save with world8Beaten set
                        // but watchedWorld10Prologue unset goes to PostEndGame, and anything else
                        // goes to Map.
                        SceneManager.current.OnFinishTransitionOut = () =>
                        {
                            bool gameCleared = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("world8Beaten").value;
                            Switch watchedNewGame = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("playedPrincesaNewGame");
                            Switch watchedNewGamePlus = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("playedPrincesaNewGamePlus");
                            bool watchedPosEndGame = Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("watchedWorld10Prologue");

                            if (!gameCleared && !watchedNewGame.value)
                            {
                                watchedNewGame.value = true;
                                Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("playedPrincesaNewGame", true);
                                Save.SaveGame();
                                if (Menu.LoadVideo)
                                    SceneManager.SetScene(new StageLoading(), false, true, 1, 0, 0);
                                else
                                    SceneManager.SetScene(new Map(), false, true);
                            }
                            else if (gameCleared && !watchedPosEndGame)
                                SceneManager.SetScene(new PostEndGame(), false, true);
                            else
                                SceneManager.SetScene(new Map(), false, true);
                        };
                    }else
                    {
                        // In delete mode, selecting a slot opens the confirmation window and
                        // clears isDeleting, so the cursor is drawn white inside the window.
                        SoundManager.PlaySound("Confirm 2", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                        OpenConfirmationWindow();
                        isDeleting = false;
                    }
                else
                {
                    // On the bottom row, the right half enters delete mode and the left half goes
                    // back to the main menu.
                    SoundManager.PlaySound("Cancel", false, ChannelGroupManager.GlobalSound).setVolume(0.55f);
                    if (fourthOption) isDeleting = true; else Menu.SetSubMenu(Menu.SubMenu.MainMenu);
                }
            }

            if (Controller.IsBackPressed())
            {
                SoundManager.PlaySound("Cancel", false, ChannelGroupManager.GlobalSound).setVolume(0.55f);
                // Back first leaves delete mode; only when not deleting does it return to the main
                // menu and block further input through _backSelected.
                if (isDeleting)
                {
                    isDeleting = false;
                    return;
                }

                Menu.SetSubMenu(Menu.SubMenu.MainMenu);
                _backSelected = true;
            }
        }

        private void OpenConfirmationWindow()
        {
            confirmationWindowOpen = true;
        }

        private void DetermineSwordPosition()
        {
            sword.drawColor = isDeleting ? Color.Red * 0.5f : Color.White;
            if (confirmationWindowOpen)
            {
                swordPosition = confirmationOption
                                    ? new Vector2(436, 193)
                                    : new Vector2(529, 193);
                return;
            }
            // The slot rows share x 448; the sums give (448, 106) for slot 0 and (448, 212) for
            // slot 2, and row 3 uses x 552 for the right half and x 450 for the left.
            switch (selectedSave)
            {
                case 0:
                    swordPosition = new Vector2(446 + 2, 103 + 3);
                    break;
                case 1:
                    swordPosition = new Vector2(446 + 2, 154 + 3 + 2);
                    break;
                case 2:
                    swordPosition = new Vector2(446 + 2, 207 + 3 + 2);
                    break;
                case 3:
                    swordPosition = fourthOption ? new Vector2(552, 264) : new Vector2(450, 264);
                    break;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            HeroGame.Self.GraphicsDevice.SetRenderTarget(rt);
            HeroGame.Self.GraphicsDevice.Clear(Color.Transparent);
            spriteBatch.Begin();

            spriteBatch.Draw(bgSubMenu, Vector2.Zero, Color.White);
            spriteBatch.Draw(header, new Vector2(484, 38), Color.White);
            // The highlight behind the bottom row is drawn only while that row is selected, under
            // the half chosen by fourthOption.
            if (selectedSave == 3)
                spriteBatch.Draw(extraBG, fourthOption ? new Vector2(568, 260) : new Vector2(466, 260), Color.White);
            for (int i = 0; i < 3; i++)
            {
                buttons[i].Draw(spriteBatch, selectedSave == i);
                buttons[i].DrawSavePreview(spriteBatch, selectedSave == i);
            }

            btnTexture.Draw(spriteBatch);

            if (confirmationWindowOpen)
                confirmationWindow.Draw(spriteBatch);

            // The sword is drawn last, over the confirmation window, at its position plus
            // swordOffset.
            sword.Draw(spriteBatch, swordPosition + swordOffset);

            spriteBatch.End();
        }
    }
}
