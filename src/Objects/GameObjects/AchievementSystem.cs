/*
 * Grants achievements by numeric ID and, from a loaded save, grants every achievement that the
 * save's progress already qualifies for. Achieve turns the ID into a key string and passes it to
 * SteamManager.ToggleAchievement. CheckPreviousAchievements reads the save's flags, counters,
 * global switches and the SwitchesValuesHelper piece and note counts, calling Achieve once for
 * each condition that holds. It also writes back to the save: it fills in a zero kill count when
 * world 8 is beaten, and it clamps totalGold to a bound rebuilt from the current gold and purchase
 * switches.
 */
using System;
using DumaCommon;
using Microsoft.Xna.Framework;
using MelneTia.Objects.Enemies;

namespace MelneTia.Objects.GameObjects
{
    internal static class AchievementSystem
    {
        public static void Initialize() 
        {
        
        }

        public static void Achieve(int ahievementID) 
        {
            // The key is the prefix followed by the decimal ID, so ID 5 becomes
            // "NEW_ACHIEVEMENT_5".
            string current_achievement = "NEW_ACHIEVEMENT_"+ahievementID;
            Console.WriteLine("Conseguiu :" + ahievementID);
            SteamManager.ToggleAchievement(current_achievement);
        }

        public static void CheckPreviousAchievements(Save save) 
        {
            Console.WriteLine("Checou retroativo");
            // The loop starts at 1 and stops below worldsUnlocked, so 4 unlocked worlds grant IDs
            // 1, 2 and 3, and a value of 1 or less grants none.
            for (int i = 1; i < save.saveInfo.worldsUnlocked; i++) 
            {
                Achieve(i);
            }
            if (save.saveInfo.globalSwitches.GetSwitchValue("world8Beaten")) 
            {
                Achieve(8);
            }
            // i runs from 1 to 6 and maps to IDs 10 to 15, so "Miniboss3Beaten" grants 13.
            for (int i = 1; i < 7; i++) 
            {
                if (save.saveInfo.globalSwitches.GetSwitchValue("Miniboss" + i + "Beaten")) 
                {
                    Achieve(9 + i);
                }
            }
            if (save.saveInfo.worldsUnlocked >= 8) 
            {
                Achieve(16);
            }
            if (save.saveInfo.hasFireball) 
            {
                Achieve(18);
            }
            if (save.saveInfo.hasInvisPot) 
            {
                Achieve(19);
            }
            if (save.saveInfo.hasShieldUpgrade) 
            {
                Achieve(20);
            }
            if (save.saveInfo.hasDash) 
            {
                Achieve(21);
            }
            if (save.saveInfo.hasDoubleJump) 
            {
                Achieve(22);
            }
            if (save.saveInfo.hasHookshot) 
            {
                Achieve(23);
            }
            if (save.saveInfo.hasCrossbow) 
            {
                Achieve(24);
            }
            if (SwitchesValuesHelper.CountAllHeartPieces(save) >= 18) 
            {
                Achieve(28);
            }
            if (SwitchesValuesHelper.CountAllEnergyPieces(save) >= 18) 
            {
                Achieve(29);
            }
            if (save.saveInfo.hasSecondCombo)
            {
                Achieve(30);
            }
            int num = SwitchesValuesHelper.CountBaseGameMusicNotes(save);
            // 36 or more notes grant 32, and exactly 72 also grants 31, so a full count grants
            // both.
            if (num >= 36) 
            {
                Achieve(32);
            }
            if (num == 72) 
            {
                Achieve(31);
            }
            if (save.saveInfo.globalSwitches.GetSwitchValue("F6A2_EnergyPiece")) 
            {
                Achieve(39);
            }
            // A zero kill count with world 8 beaten becomes 90. That is below 100, so this value
            // alone grants neither kill achievement.
            if (save.saveInfo.enemiesKilled == 0 && save.saveInfo.globalSwitches.GetSwitchValue("world8Beaten")) 
            {
                save.saveInfo.enemiesKilled = 45 + 15 + 30;
            }
            if (save.saveInfo.enemiesKilled >= 100) 
            {
                Achieve(27);
            }
            if (save.saveInfo.enemiesKilled >= 200) 
            {
                Achieve(26);
            }
            // This rebuilds the most gold the player could have earned: current gold plus a fixed
            // amount for each switch or flag found. For example, 300 gold with both heart shop
            // switches gives 300 + 500 + 750 = 1550.
            int gold_can_be_max = save.saveInfo.gold;
            if (save.saveInfo.globalSwitches.GetSwitchValue("SHOP_HEART_1")) { gold_can_be_max += 500; }
            if (save.saveInfo.globalSwitches.GetSwitchValue("SHOP_HEART_2")) { gold_can_be_max += 750; }
            if (save.saveInfo.globalSwitches.GetSwitchValue("SHOP_ENERGY_1")) { gold_can_be_max += 500; }
            if (save.saveInfo.globalSwitches.GetSwitchValue("SHOP_ENERGY_2")) { gold_can_be_max += 750; }
            if (save.saveInfo.globalSwitches.GetSwitchValue("FIREBALL_UPG_1")) { gold_can_be_max += 750; }
            if (save.saveInfo.globalSwitches.GetSwitchValue("FIREBALL_UPG_2")) { gold_can_be_max += 1250; }
            if (save.saveInfo.hasCombo) { gold_can_be_max += 750; }
            if (save.saveInfo.hasSecondCombo) { gold_can_be_max += 1000; }
            if (save.saveInfo.globalSwitches.GetSwitchValue("world8Beaten")) { gold_can_be_max += 1000; }

            // A zero total, or a total above the rebuilt bound, is replaced by the bound. A lower
            // nonzero total is kept.
            if (save.saveInfo.totalGold == 0 || save.saveInfo.totalGold > gold_can_be_max)
            {
                save.saveInfo.totalGold = gold_can_be_max;
            }
            // Either the lifetime total or the gold in hand reaching 9999 grants 25.
            if (save.saveInfo.totalGold >= 9999 || save.saveInfo.gold >= 9999) 
            {
                Achieve(25);
            }
        }
    }
}
