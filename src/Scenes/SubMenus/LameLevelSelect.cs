/*
 * A level-select scene that lays out clickable rectangles for jumping to any stage, cutscene or
 * menu, plus buttons that edit the current save. Start fills listOptions once. Each frame, Update
 * moves the fake mouse to the real mouse position, picks the first option whose rectangle holds
 * that point, and calls SelectLevel on a left click. SelectLevel either loads a stage through
 * StageLoading, with a fresh StageSave cloned from Save.CurrentSave, or runs the option's
 * WhenSelected action. Draw renders every rectangle and label, the hover highlight and a panel of
 * current save values onto the HUD render target.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.Objects;
using MelneTia.Engine.Core;
using Microsoft.Xna.Framework.Input;
using MelneTia.HUD;

namespace MelneTia.Scenes.SubMenus
{
    class LameLevelSelect : SceneBase
    {
        /// <summary>
        /// One clickable entry. When isLevel is true, SelectLevel uses world and stage. When it is
        /// false, SelectLevel runs WhenSelected, which Start sets only on the non-level entries.
        /// </summary>
        private class Options
        {
            public Rectangle rect;
            public int world;
            public int stage;
            public string name;
            public bool isLevel;
            public Action WhenSelected;
        }

        /// <summary>
        /// Order matters: Update stops at the first rectangle that contains the mouse, so where
        /// rectangles overlap, the entry added earlier wins.
        /// </summary>
        List<Options> listOptions = new List<Options>();
        BmFont.FontRenderer font;
        /// <summary>
        /// Null whenever the mouse is over no rectangle. Draw checks it for null; SelectLevel reads
        /// it without a check, so it expects a hovered option.
        /// </summary>
        Options selectedOption;
        LameFakeMouse _lameFakeMouse;

        public override void Start(params int[] parameters)
        {
            // Clears any active cutscene so nothing from an earlier scene keeps playing over this
            // menu.
            CutSceneManager.CurrentCutScene = null;

            // Builds the glyph table from the .fnt stream and pairs it with a texture from the
            // LEVEL content group. Zero extra spacing keeps labels tight inside the 40–48 px
            // cells.
            font = new BmFont.FontRenderer(BmFont.FontLoader.Load(new StreamReader(@"Content/Fonts/iso8_16.fnt").BaseStream), Loader.LoadTexture("Fonts/iso8_16_0", Loader.ContentGroup.LEVEL));
            font.extraSpacing = 0;

            ControllToolTip.Hide();

            // The fake mouse starts at (100,100) and is handed SelectLevel as its action; Update
            // overwrites its position with the real mouse every frame.
            _lameFakeMouse = new LameFakeMouse(new Vector2(100, 100), new Action(SelectLevel));

            // Builds an 11 × 6 grid, 66 entries, with world = row i (1–11) and stage = column j
            // (1–6). Example: i=2, j=3 gives a rect at (104, 34, 48, 32) labelled "2-3".
            for (int i = 1; i <= 11; i++) // rows
            {
                for (int j = 1; j <= 6; j++) // columns
                {
                    int size = 48;
                    Rectangle rect = new Rectangle(-40 + j * size, -30 + i * 32, size, 32);
                    string s;

                    // Column 4 is labelled "Boss" but still carries stage 4. SelectLevel gives
                    // stage 4 special handling only in world 9.
                    if (j == 4)
                    {
                        s = "Boss";
                    }
                    else if (j == 5)
                    {
                        s = "P";
                        // The "P" cell is narrowed to 40 px, so it spans x 200–240.
                        rect = new Rectangle(-40 + j * size, -30 + i * 32, 40, 32);
                    }
                    else if (j == 6)
                    {
                        s = "mb";
                        // Shifting the "mb" cell 8 px left puts it at x 240–280, right against the
                        // narrowed "P" cell with no gap.
                        rect = new Rectangle(-40 + j * size - 8, -30 + i * 32, 40, 32);
                    }
                    else
                    {
                        s = i + "-" + j;
                    }

                    listOptions.Add(new Options { rect = rect, name = s, stage = j, world = i, isLevel = true });
                }
            }
            // One extra Boss entry with world 9 and stage 7. Its rect is (298, 304, 54, 36), below
            // the side column and to the right of the grid, so it overlaps neither. SelectLevel
            // turns world 9 stage 7 into stage 3, last argument 2.
            int index = 9;
            int index2 = 7;
            Rectangle rect2 = new Rectangle(-80 + index2 * 54, -20 + index * 36, 54, 36);
            string s2 = "Boss";
            listOptions.Add(new Options { rect = rect2, name = s2, stage = index2, world = index, isLevel = true });


            // "Vila" (world 0, stage 1) and "Casa" (world 1, stage 0) are level entries outside
            // the grid. They take the default branch of SelectLevel, so the number-key value
            // applies to them too.
            listOptions.Add(new Options { rect = new Rectangle(290, 20, 60, 40), name = "Vila", stage = 1, world = 0, isLevel = true});
            listOptions.Add(new Options { rect = new Rectangle(290, 60, 60, 40), name = "Menu", stage = 0, world = 0, isLevel = false, WhenSelected = new Action(ToMenu) });
            listOptions.Add(new Options { rect = new Rectangle(290, 100, 60, 40), name = "Intro", stage = 0, world = 0, isLevel = false, WhenSelected = new Action(ToIntro) });
            listOptions.Add(new Options { rect = new Rectangle(290, 160, 60, 40), name = "Mapa", stage = 0, world = 0, isLevel = false, WhenSelected = new Action(ToMapa) });
            listOptions.Add(new Options { rect = new Rectangle(290, 200, 60, 40), name = "Casa", stage = 0, world = 1, isLevel = true});
            listOptions.Add(new Options { rect = new Rectangle(290, 240, 60, 40), name = "End", stage = 0, world = 0, isLevel = false, WhenSelected = new Action(ToEnd) });


            // Runs SteamManager.ResetAchievements directly on click, with no modifier key
            // required, unlike the save reset next to it.
            listOptions.Add(new Options { rect = new Rectangle(380, 290, 240, 40), name = "Resetar Achievements", stage = 0, world = 0, isLevel = false, WhenSelected = new Action(SteamManager.ResetAchievements) });
            // The save reset only does anything while Left Shift is held; see ResetSave.
            listOptions.Add(new Options { rect = new Rectangle(380, 250, 110, 40), name = "Resetar Save", stage = 0, world = 0, isLevel = false, WhenSelected = new Action(ResetSave) });
            listOptions.Add(new Options { rect = new Rectangle(505, 250, 50, 40), name = "Buff", stage = 0, world = 0, isLevel = false, WhenSelected = new Action(ApplyBuff) });
            listOptions.Add(new Options { rect = new Rectangle(570, 250, 50, 40), name = "Buff+", stage = 0, world = 0, isLevel = false, WhenSelected = new Action(ApplyBuffPlus) });

        }

        private void ToMenu()
        {
            SceneManager.SetScene(new Menu());
        }

        private void ToIntro()
        {
            SceneManager.SetScene(new Logos());
        }

        private void ToMapa()
        {
            SceneManager.SetScene(new Map());
        }

        /// <summary>
        /// Holding 1 on the top row or numpad picks the true ending; otherwise the normal one.
        /// Creditos.trueEnding is set before the scene switch.
        /// </summary>
        private void ToEnd()
        {
            if (Controller.KeyDown(Keys.D1) || Controller.KeyDown(Keys.NumPad1))
            {
                Creditos.trueEnding = true;
                SceneManager.SetScene(new TrueEndGame());
            }
            else
            {
                Creditos.trueEnding = false;
                SceneManager.SetScene(new EndGame());
            }
        }

        /// <summary>
        /// Sets up a fresh StageSave cloned from the current save, then calls SetScene with
        /// StageLoading for a range of stages, each with last argument 1. Worlds 1–10 get stages
        /// 1–3. Stage 4 is skipped for worlds 7–9, and stage 6 is added only for worlds 1–6. That
        /// makes 30 + 9 + 4 = 43 calls.
        /// </summary>
        private void TestTheGame()
        {
            Save.StageSave = new Save(0);
            Save.StageSave.saveInfo = Save.CurrentSave.saveInfo.Clone();

            for (int i = 1; i <= 10; i++) {
                for (int j = 1; j <= 3; j++)
                {
                    SceneManager.SetScene(new StageLoading(), true, true, i, j, 1);
                }
                if (i != 7 && i != 8 && i != 9) SceneManager.SetScene(new StageLoading(), true, true, i, 4, 1);
                if (i <= 6) SceneManager.SetScene(new StageLoading(), true, true, i, 6, 1);
            }
        }

        /// <summary>
        /// Writes straight into Save.CurrentSave, not StageSave. A stage opened afterwards still
        /// gets these values because SelectLevel clones CurrentSave.
        /// </summary>
        private void ApplyBuff()
        {
            Save.CurrentSave.saveInfo.hasHookshot = true;
            Save.CurrentSave.saveInfo.hasDoubleJump = true;
            Save.CurrentSave.saveInfo.hasDash = true;
            Save.CurrentSave.saveInfo.hasShieldUpgrade = true;
            Save.CurrentSave.saveInfo.hasInvisPot = true;
            Save.CurrentSave.saveInfo.hasFireball = true;
            Save.CurrentSave.saveInfo.hasCrossbow = true;
            Save.CurrentSave.saveInfo.hasCombo = true;
            Save.CurrentSave.saveInfo.fullHearts = 10;
            Save.CurrentSave.saveInfo.fullEnergyCells = 10;
        }

        /// <summary>
        /// Sets only the upgrades listed here, not the base abilities from ApplyBuff, so click Buff
        /// as well for a full kit. Hearts and energy cells become 14 whichever of the two was
        /// clicked first.
        /// </summary>
        private void ApplyBuffPlus()
        {
            Save.CurrentSave.saveInfo.hasSmallFireball = true;
            Save.CurrentSave.saveInfo.hasBigFireball = true;
            Save.CurrentSave.saveInfo.hasDashUpgrade = true;
            Save.CurrentSave.saveInfo.hasSecondCombo = true;
            Save.CurrentSave.saveInfo.hasAirHookshotUpgrade = true;

            // Each slot gets its own MediumHealthPot instance.
            Save.CurrentSave.saveInfo.itemSlot1 = new MelneTia.Objects.Consumables.MediumHealthPot();
            Save.CurrentSave.saveInfo.itemSlot2 = new MelneTia.Objects.Consumables.MediumHealthPot();
            Save.CurrentSave.saveInfo.fullHearts = 14;
            Save.CurrentSave.saveInfo.fullEnergyCells = 14;
        }
        private void ResetSave()
        {
            // Reads the keyboard directly instead of through Controller. Without Left Shift held,
            // the click does nothing.
            var state = Keyboard.GetState();
            if (state.IsKeyDown(Keys.LeftShift))
            {
                Save.CreateEmptySave(0);
            }
        }

        /// <summary>
        /// Rebuilds the hover selection from scratch every frame, so selectedOption always matches
        /// the current mouse position.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            bool clickOption = false;

            // The fake mouse updates first, then its position is snapped to the real mouse. The
            // hit test below uses the new position.
            _lameFakeMouse.Update(gameTime);
            _lameFakeMouse.Position = Controller.MousePosition;

            foreach(Options a in listOptions)
            {
                if (a.rect.Contains(_lameFakeMouse.Position))
                {
                    selectedOption = a;
                    clickOption = true;
                    break;
                }
            }

            if (!clickOption)
            {
                selectedOption = null;
            }
            else
            {
                // A click only counts while an option is hovered, which keeps selectedOption
                // non-null inside SelectLevel.
                if (Controller.MouseLeftPressed())
                {
                    SelectLevel();
                }
            }
        }

        private void SelectLevel()
        {
            if (selectedOption.isLevel)
            {
                // Stage 5 is the "P" column. It opens PrincesaEntreFases for that world and passes
                // world * 10 + 5, so world 3 gives 35.
                if (selectedOption.stage == 5)
                {
                    PrincesaEntreFases po = new PrincesaEntreFases();
                    po.SetAutomatic(selectedOption.world);
                    SceneManager.SetScene(po, false, true, selectedOption.world * 10 + 5);
                }
                else if (selectedOption.world == 9 && selectedOption.stage == 4)
                {
                    selectedOption.stage = 2;
                    Save.StageSave = new Save(0);
                    Save.StageSave.saveInfo = Save.CurrentSave.saveInfo.Clone();
                    SceneManager.SetScene(new StageLoading(), true, true, selectedOption.world, selectedOption.stage, 1);
                }
                else if (selectedOption.world == 9 && selectedOption.stage == 7)
                {
                    selectedOption.stage = 3;
                    Save.StageSave = new Save(0);
                    Save.StageSave.saveInfo = Save.CurrentSave.saveInfo.Clone();
                    SceneManager.SetScene(new StageLoading(), true, true, selectedOption.world, selectedOption.stage, 2);
                }
                else 
                {
                    // Every stage load starts from a new StageSave holding a clone of the current
                    // save info, so the stage can change StageSave without touching CurrentSave.
                    Save.StageSave = new Save(0);
                    Save.StageSave.saveInfo = Save.CurrentSave.saveInfo.Clone();
                    // Sets the value the on-screen hint calls a checkpoint. The checks run from 1
                    // to 9 and each overwrites the last, so the highest held digit wins: holding 2
                    // and 5 gives 5. With no digit held it stays 0.
                    int burn = 0;
                    if (Controller.KeyDown(Keys.D1) || Controller.KeyDown(Keys.NumPad1))
                    {
                        burn = 1;
                    }
                    if (Controller.KeyDown(Keys.D2) || Controller.KeyDown(Keys.NumPad2))
                    {
                        burn = 2;
                    }
                    if (Controller.KeyDown(Keys.D3) || Controller.KeyDown(Keys.NumPad3))
                    {
                        burn = 3;
                    }
                    if (Controller.KeyDown(Keys.D4) || Controller.KeyDown(Keys.NumPad4))
                    {
                        burn = 4;
                    }
                    if (Controller.KeyDown(Keys.D5) || Controller.KeyDown(Keys.NumPad5))
                    {
                        burn = 5;
                    }
                    if (Controller.KeyDown(Keys.D6) || Controller.KeyDown(Keys.NumPad6))
                    {
                        burn = 6;
                    }
                    if (Controller.KeyDown(Keys.D7) || Controller.KeyDown(Keys.NumPad7))
                    {
                        burn = 7;
                    }
                    if (Controller.KeyDown(Keys.D8) || Controller.KeyDown(Keys.NumPad8))
                    {
                        burn = 8;
                    }
                    if (Controller.KeyDown(Keys.D9) || Controller.KeyDown(Keys.NumPad9))
                    {
                        burn = 9;
                    }
                    SceneManager.SetScene(new StageLoading(), true, true, selectedOption.world, selectedOption.stage, burn);
                }
            }
            else
            {
                // Every non-level entry is given a WhenSelected in Start, so this invoke has a
                // target.
                selectedOption.WhenSelected.Invoke();
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Drawing goes to the HUD render target, cleared to black each frame, so nothing from
            // the previous scene shows through.
            HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();

            foreach (Options a in listOptions) {
                ExtensionMethods.DrawRectangle(spriteBatch, a.rect, Color.White);
                // Labels are centred on their rectangle. They turn aqua when
                // SteamManager.SkinsDosYoutubesAvaiable is true.
                font.DrawText(spriteBatch, a.rect.Center.ToVector2(), a.name, SteamManager.SkinsDosYoutubesAvaiable ? Color.Aqua : Color.White, BmFont.FontRenderer.TextAlignment.Center);
            }

            // The green outline is drawn after the white ones, so it covers the hovered
            // rectangle's white border.
            if (selectedOption != null)
                ExtensionMethods.DrawRectangle(spriteBatch, selectedOption.rect, Color.LightGreen);

            // Stat line k sits at y = 20 + 14k. The crossbow line, k = 11, lands at y 174, above
            // the "Casa" and "End" buttons' range on the right column.
            int textSpacing = 14;

            // These lines read Save.CurrentSave every frame, so clicks on Buff, Buff+ or a
            // Shift-held save reset show on the next frame.
            font.DrawText(spriteBatch, new Vector2(360, 20), "Hero Hearts: " +Save.CurrentSave.saveInfo.fullHearts, Color.White, BmFont.FontRenderer.TextAlignment.Left);
            font.DrawText(spriteBatch, new Vector2(360, 20 + textSpacing), "Hero Energy Cells: " + Save.CurrentSave.saveInfo.fullEnergyCells, Color.White, BmFont.FontRenderer.TextAlignment.Left);
            font.DrawText(spriteBatch, new Vector2(360, 20 + textSpacing * 2), "Gold: " + Save.CurrentSave.saveInfo.gold, Color.White, BmFont.FontRenderer.TextAlignment.Left);
            font.DrawText(spriteBatch, new Vector2(360, 20 + textSpacing * 3), "Hearts Pieces " + Save.CurrentSave.saveInfo.heartPieces, Color.White, BmFont.FontRenderer.TextAlignment.Left);
            font.DrawText(spriteBatch, new Vector2(360, 20 + textSpacing * 4), "Energy Pieces " + Save.CurrentSave.saveInfo.energyPieces, Color.White, BmFont.FontRenderer.TextAlignment.Left);
            font.DrawText(spriteBatch, new Vector2(360, 20 + textSpacing * 5), "Fireball Available: " + Save.CurrentSave.saveInfo.hasFireball, Color.White, BmFont.FontRenderer.TextAlignment.Left);
            font.DrawText(spriteBatch, new Vector2(360, 20 + textSpacing * 6), "Potion Available: " + Save.CurrentSave.saveInfo.hasInvisPot, Color.White, BmFont.FontRenderer.TextAlignment.Left);
            font.DrawText(spriteBatch, new Vector2(360, 20 + textSpacing * 7), "Shield Scroll Available: " + Save.CurrentSave.saveInfo.hasShieldUpgrade, Color.White, BmFont.FontRenderer.TextAlignment.Left);
            font.DrawText(spriteBatch, new Vector2(360, 20 + textSpacing * 8), "Dash Available: " + Save.CurrentSave.saveInfo.hasDash, Color.White, BmFont.FontRenderer.TextAlignment.Left);
            font.DrawText(spriteBatch, new Vector2(360, 20 + textSpacing * 9), "DoubleJump Available: " + Save.CurrentSave.saveInfo.hasDoubleJump, Color.White, BmFont.FontRenderer.TextAlignment.Left);
            font.DrawText(spriteBatch, new Vector2(360, 20 + textSpacing * 10), "Hookshot Available: " + Save.CurrentSave.saveInfo.hasHookshot + " (Air: " + Save.CurrentSave.saveInfo.hasAirHookshotUpgrade + ")", Color.White, BmFont.FontRenderer.TextAlignment.Left);
            font.DrawText(spriteBatch, new Vector2(360, 20 + textSpacing * 11), "Crossbowmerang Available: " + Save.CurrentSave.saveInfo.hasCrossbow, Color.White, BmFont.FontRenderer.TextAlignment.Left);
            font.DrawText(spriteBatch, new Vector2(381, 340), "Num + Click: warp to checkpoint", Color.White, BmFont.FontRenderer.TextAlignment.Left);

            // Drawn last so the pointer sits on top of the buttons and text.
            _lameFakeMouse.Draw(spriteBatch);

            spriteBatch.End();
        }

        /// <summary>
        /// Adds nothing over the base overlay.
        /// </summary>
        public override void DrawOverlay(SpriteBatch spriteBatch)
        {
            base.DrawOverlay(spriteBatch);
        }

        /// <summary>
        /// Adds no cleanup of its own; the font and fake mouse are simply left to the base
        /// teardown.
        /// </summary>
        public override void Terminate(bool releaseSounds, SceneBase nextScene)
        {
            base.Terminate(releaseSounds, nextScene);
        }
    }
}
