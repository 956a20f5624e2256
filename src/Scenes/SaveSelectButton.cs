/*
 * Builds one save-slot entry for the save selection menu. The constructor loads the save at the
 * given index and derives a capped completion percentage and a total note count from its global
 * switches and flags. It also preloads the slot, font, item and hero textures and formats the
 * preview labels. Draw renders the slot row with an animated hero sprite and either the completion
 * text or a new-game label. DrawSavePreview draws the detail panel, but only for the selected
 * slot. The percentage and preview labels are computed once, at construction.
 */
using BmFont;
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace MelneTia.Scenes
{
    class SaveSelectButton
    {
        /// <summary>
        /// Captured right after Save.LoadGame in the constructor; every count and flag this button
        /// shows is read from it.
        /// </summary>
        Save storedSave;
        int saveIndex = 0;
        int completionPercent = 0;
        int numNotes = 0;
        Texture2D slotTexture;
        Texture2D selectBG;
        Texture2D previewNum;
        /// <summary>
        /// Indexed 0 to 6, matching the item0..item6 texture names and the seven ability flags
        /// checked in DrawSavePreview.
        /// </summary>
        Texture2D[] itemTextures = new Texture2D[7];
        /// <summary>
        /// Holds "x"-prefixed labels for lives, full hearts, full energy cells, music notes and
        /// gold, in that order.
        /// </summary>
        string[] previewStrings = new string[5];
        FontRenderer smallFont;
        FontRenderer bigFont;
        string completationString;
        AnimatedObject heroi;
        /// <summary>
        /// Top-left corner of this slot row; the hero sprite and the completion text are positioned
        /// relative to it.
        /// </summary>
        Vector2 savePos;
        public SaveSelectButton (int saveIndex)
        {
            this.saveIndex = saveIndex;
            // LoadGame replaces the shared Save.CurrentSave, so it is read on the next line to
            // capture this slot's data.
            Save.LoadGame(saveIndex);
            storedSave = Save.CurrentSave;
            // Main-game score out of 464. World progress counts 160 once world8Beaten is set,
            // otherwise 20 per unlocked world beyond the first, clamped to 0..160. Add 2 per music
            // note in worlds 1-8, 4 per energy or heart piece including the shop and village
            // extras, and 10 per upgrade flag. Example: 3 worlds unlocked and nothing else gives
            // 40 / 464 = 0.086, which becomes 8 percent.
            float completation = (MathHelper.Clamp(storedSave.saveInfo.globalSwitches.GetSwitch("world8Beaten").value ? 160 : 20 * (storedSave.saveInfo.worldsUnlocked - 1), 0, 160) + 2 * SwitchesValuesHelper.CountMusicNotes("F[1-8]A[1-3]MN[0-2]", storedSave) + 4 * (CountEnergyPieces("F[1-8]A\\d_EnergyPiece") + CountExtraEnergyPieces()) + 4 * (CountHeartPieces("F[1-8]A\\d_HeartPiece") + CountExtraHeartPieces()) + (storedSave.saveInfo.hasDashUpgrade ? 10 : 0) + (storedSave.saveInfo.hasCombo ? 10 : 0) + (storedSave.saveInfo.hasSecondCombo ? 10 : 0) + (storedSave.saveInfo.hasSmallFireball ? 10 : 0) + (storedSave.saveInfo.hasBigFireball ? 10 : 0)) / 464f;
            completation *= 100;

            // Each part is truncated to int on its own before being added, so fractions are lost
            // per part rather than on the total.
            completionPercent = (int)completation;

            // Minibosses are worth up to 20 points: 10 per beaten miniboss over 60, times 20.
            // Three beaten gives 30 / 60 * 20 = 10.
            float completationx = (10 * CountMiniBoss()) / (60f);

            completationx *= 20;
            completionPercent += (int)completationx;
            // World 9 is worth up to 13 points. Its raw score is 5 per matching piece, 2 per note,
            // 15 for the world and 4 per beaten act, all over 65.
            float completationx2 = (5 * CountHeartPieces("F9A\\d_HeartPiece") + 5 * CountHeartPieces("F9A\\d_EnergyPiece") + 2 * SwitchesValuesHelper.CountMusicNotes("F9A[1-3]MN[0-2]", storedSave) + (storedSave.saveInfo.globalSwitches.GetSwitch("world9Beaten").value ? 15 : 0) + (storedSave.saveInfo.globalSwitches.GetSwitch("act91Beaten").value ? 4 : 0) + (storedSave.saveInfo.globalSwitches.GetSwitch("act92Beaten").value ? 4 : 0) + (storedSave.saveInfo.globalSwitches.GetSwitch("act93Beaten").value ? 4 : 0)) / (65f);

            completationx2 *= 13;
            completionPercent += (int)completationx2;
            // World 10 uses the same raw scoring as world 9 but is scaled by 15.
            float completationx3 = (5 * CountHeartPieces("F10A\\d_HeartPiece") + 5 * CountHeartPieces("F10A\\d_EnergyPiece") + 2 * SwitchesValuesHelper.CountMusicNotes("F10A[1-3]MN[0-2]", storedSave) + (storedSave.saveInfo.globalSwitches.GetSwitch("world10Beaten").value ? 15 : 0) + (storedSave.saveInfo.globalSwitches.GetSwitch("act101Beaten").value ? 4 : 0) + (storedSave.saveInfo.globalSwitches.GetSwitch("act102Beaten").value ? 4 : 0) + (storedSave.saveInfo.globalSwitches.GetSwitch("act103Beaten").value ? 4 : 0)) / (65f);

            completationx3 *= 15;
            completionPercent += (int)completationx3;
            // World 11 has one act and no pieces, so its raw score tops out at 6 + 15 + 4 = 25,
            // giving 25 / 65 * 15 = 5 after truncation.
            float completationx4 = (2 * SwitchesValuesHelper.CountMusicNotes("F11A1MN[0-2]", storedSave) + (storedSave.saveInfo.globalSwitches.GetSwitch("world11Beaten").value ? 15 : 0) + (storedSave.saveInfo.globalSwitches.GetSwitch("act111Beaten").value ? 4 : 0)) / (65f);

            completationx4 *= 15;
            completionPercent += (int)completationx4;
            // The part scales 100, 20, 13, 15 and 15 add up to 163, so the sum is capped at 150.
            completionPercent = completionPercent > 150 ? 150 : completionPercent;


            // Counts notes in every world numbered with one or two digits, unlike the per-world
            // patterns used for the percentage.
            numNotes = SwitchesValuesHelper.CountMusicNotes("F([0-9][0-9]?)A[1-3]MN[0-2]", storedSave);
            
            // Asset names are 1-based while saveIndex is 0-based.
            slotTexture = Loader.LoadTexture("Menu/Save/saves_slot_" + (saveIndex + 1), Loader.ContentGroup.LEVEL);
            selectBG = Loader.LoadTexture("Menu/Save/saves_slots_selecao", Loader.ContentGroup.LEVEL);
            previewNum = Loader.LoadTexture("Menu/Save/saves_info_title_" + (saveIndex + 1), Loader.ContentGroup.LEVEL);
            smallFont = new FontRenderer(FontLoader.Load(new System.IO.StreamReader("Content/Fonts/c64_8.fnt").BaseStream), Loader.LoadTexture("Fonts/c64_8_0", Loader.ContentGroup.LEVEL));
            bigFont = new FontRenderer(FontLoader.Load(new System.IO.StreamReader("Content/Fonts/OldWizard16_pure.fnt").BaseStream), Loader.LoadTexture("Fonts/OldWizard16_pure_0", Loader.ContentGroup.LEVEL));
            completationString = completionPercent.ToString() + "%";
            // Slots stack 53 pixels apart; index 2 sits at (484, 190).
            savePos = new Vector2(484, 84 + 53 * saveIndex);

            Texture2D heroTex = Loader.LoadTexture("Menu/Save/chibihero", Loader.ContentGroup.LEVEL);
            heroi = new AnimatedObject(heroTex);
            // Both animations cut frames one sixth of the texture wide and one quarter high. They
            // differ only in the count argument: 6 for "down" and 1 for "idle".
            heroi.animation.AddAnimationC("down", heroTex.Width / 6, heroTex.Height / 4, 6, 8, Core.Animation.LoopType.InfiniteLoop, 0, heroTex.Height / 4, 0, -(heroTex.Height / 4) / 2);
            heroi.animation.AddAnimationC("idle", heroTex.Width / 6, heroTex.Height / 4, 1, 8, Core.Animation.LoopType.InfiniteLoop, 0, heroTex.Height / 4, 0, -(heroTex.Height / 4) / 2);
            heroi.animation.SetAnimation("idle", false);
            // Places the hero at a fixed offset inside this slot's row.
            heroi.Position = new Vector2(74, 44) + savePos;

            previewStrings[0] = "x" + storedSave.saveInfo.lives;
            previewStrings[1] = "x" + storedSave.saveInfo.fullHearts;
            previewStrings[2] = "x" + storedSave.saveInfo.fullEnergyCells;
            previewStrings[3] = "x" + numNotes;
            previewStrings[4] = "x" + storedSave.saveInfo.gold;


            for (int i = 0; i < 7; i++)
            {
                itemTextures[i] = Loader.LoadTexture("Menu/Save/item" + i, Loader.ContentGroup.LEVEL);
            }
        }
        /// <summary>
        /// Counts switches that are on and whose key matches the pattern; Regex.IsMatch is
        /// unanchored, so a match anywhere in the key counts.
        /// </summary>
        int CountHeartPieces(string regex)
        {
            var keyID = new Regex(regex);
            return storedSave.saveInfo.globalSwitches.switchList.Count(x => x.Value.value == true && keyID.IsMatch(x.Key));
        }
        /// <summary>
        /// Counts heart pieces outside the numbered areas: one from the village and two from the
        /// shop, so the result is 0 to 3.
        /// </summary>
        int CountExtraHeartPieces()
        {
            int before = 0;
            if (storedSave.saveInfo.globalSwitches.GetSwitch("Vila_HeartPiece").value)
            {
                ++before;
                
            }
            if (storedSave.saveInfo.globalSwitches.GetSwitch("SHOP_HEART_1").value)
            {
                ++before;

            }
            if (storedSave.saveInfo.globalSwitches.GetSwitch("SHOP_HEART_2").value)
            {
                ++before;

            }

            return before;
        }
        /// <summary>
        /// Same switch scan as CountHeartPieces, used here with energy-piece patterns.
        /// </summary>
        int CountEnergyPieces(string regex)
        {
            var keyID = new Regex(regex);
            return storedSave.saveInfo.globalSwitches.switchList.Count(x => x.Value.value == true && keyID.IsMatch(x.Key));
        }

        /// <summary>
        /// Counts beaten minibosses whose switch key has a single digit after "Miniboss".
        /// </summary>
        int CountMiniBoss()
        {
            var keyID = new Regex("Miniboss\\dBeaten");
            return storedSave.saveInfo.globalSwitches.switchList.Count(x => x.Value.value == true && keyID.IsMatch(x.Key));
        }
        /// <summary>
        /// Counts shop energy pieces; the result is 0 to 2.
        /// </summary>
        int CountExtraEnergyPieces()
        {
            int before = 0;
            if (storedSave.saveInfo.globalSwitches.GetSwitch("SHOP_ENERGY_1").value)
            {
                ++before;

            }
            if (storedSave.saveInfo.globalSwitches.GetSwitch("SHOP_ENERGY_2").value)
            {
                ++before;

            }
           

            return before;
        }

        /// <summary>
        /// The hero animation is updated here, so this must run every frame the slot is visible for
        /// the sprite to animate.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, bool selected)
        {
            var selectColor = Color.White;
            // The selected slot plays "down" at full tint; unselected slots show "idle" with the
            // slot image dimmed to 80 percent.
            if (selected) {
                heroi.animation.SetAnimation("down", false);
                heroi.animation.alpha = 1;
            }
            else
            {
                heroi.animation.SetAnimation("idle", false);
                heroi.animation.alpha = 1;
                selectColor = Color.White * 0.8f;
            }
            // Updated with a null GameTime, once per Draw call.
            heroi.Update(null);
            
            // The selection background is drawn first and 2 pixels lower, so the slot image covers
            // it.
            if (selected) spriteBatch.Draw(selectBG, savePos + new Vector2(0, 2), Color.White);
            spriteBatch.Draw(slotTexture, savePos, selectColor);
            heroi.Draw(spriteBatch);

            // A save that never set playedPrincesaNewGame shows the localized new-game label
            // instead of a percentage.
            if (!storedSave.saveInfo.globalSwitches.GetSwitch("playedPrincesaNewGame").value)
            {
                bigFont.DrawText(spriteBatch, savePos + new Vector2(101, 19), LanguageManager.GetHUDString("new_game"), new Color(78, 65, 49) * heroi.animation.alpha);
            }
            else
            {
                // Shadow pass: the same text one pixel down-right at half alpha, with the main
                // text drawn over it next.
                bigFont.DrawText(spriteBatch, savePos + new Vector2(101, 19), completationString, new Color(78, 65, 49) * heroi.animation.alpha * 0.5f);
                bigFont.DrawText(spriteBatch, savePos + new Vector2(100, 18), completationString, new Color(78, 65, 49) * heroi.animation.alpha, FontRenderer.TextAlignment.Left, 1);
            }

        }
        /// <summary>
        /// Uses fixed screen positions rather than offsets from savePos, because only the selected
        /// slot draws its panel.
        /// </summary>
        public void DrawSavePreview(SpriteBatch spriteBatch, bool selected)
        {
            if (!selected)
                return;
            smallFont.DrawText(spriteBatch, new Vector2(241, 93), previewStrings[0], new Color(78, 65, 49));
            smallFont.DrawText(spriteBatch, new Vector2(301, 93), previewStrings[1], new Color(78, 65, 49));
            smallFont.DrawText(spriteBatch, new Vector2(361, 93), previewStrings[2], new Color(78, 65, 49));

            smallFont.DrawText(spriteBatch, new Vector2(241, 123), previewStrings[3], new Color(78, 65, 49));
            smallFont.DrawText(spriteBatch, new Vector2(301, 123), previewStrings[4], new Color(78, 65, 49));

            // Each owned ability draws its icon at a fixed spot; the texture indices follow the
            // load order in the constructor.
            if (storedSave.saveInfo.hasFireball) spriteBatch.DrawCentered(itemTextures[0], new Vector2(231, 231), Color.White);
            if (storedSave.saveInfo.hasInvisPot) spriteBatch.DrawCentered(itemTextures[1], new Vector2(253, 197), Color.White);
            if (storedSave.saveInfo.hasShieldUpgrade) spriteBatch.DrawCentered(itemTextures[2], new Vector2(276, 230), Color.White);
            if (storedSave.saveInfo.hasDash) spriteBatch.DrawCentered(itemTextures[3], new Vector2(299, 197), Color.White);
            if (storedSave.saveInfo.hasDoubleJump) spriteBatch.DrawCentered(itemTextures[4], new Vector2(322, 230), Color.White);
            if (storedSave.saveInfo.hasHookshot) spriteBatch.DrawCentered(itemTextures[5], new Vector2(348, 198), Color.White);
            if (storedSave.saveInfo.hasCrossbow) spriteBatch.DrawCentered(itemTextures[6], new Vector2(368, 230), Color.White);

            // Draws this slot's numbered title over the preview panel.
            spriteBatch.Draw(previewNum, new Vector2(293, 53), Color.White);
        }
    }
}
