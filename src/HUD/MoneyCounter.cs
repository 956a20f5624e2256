/*
 * Shows the player's gold as a four-digit count beside an icon. It rolls the displayed figure
 * toward the saved gold using StepTowards with a step of 3, so changes count up or down over
 * several updates instead of jumping. It draws nothing while a Scoreboard is in the HUD list.
 */
using BmFont;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Scenes;
using static MelneTia.Save;

namespace MelneTia.HUD
{
    class MoneyCounter
    {
        private FontRenderer font;
        private Texture2D bg;
        private Vector2 position;
        private int money;
        private string moneyString;
        public MoneyCounter()
        {
            font = new FontRenderer(FontLoader.Load(new System.IO.StreamReader("Content/Fonts/OldWizard_16.fnt").BaseStream), Loader.LoadTexture("Fonts/OldWizard_16_0", Loader.ContentGroup.HUD));
            font.extraSpacing = 2;
            bg = Loader.LoadTexture("Hud/HUD_money", Loader.ContentGroup.HUD);
            this.money = StageSave.saveInfo.gold;
            // The format "0000" pads to four digits, so 42 shows as 0042; values above 9999 keep
            // all their digits.
            this.moneyString = money.ToString("0000");
            this.position = new Vector2(16, 40);
        }

        public void Update()
        {
            if (this.money != StageSave.saveInfo.gold)
            {
                this.money = this.money.StepTowards(StageSave.saveInfo.gold, 3);
                // The string is rebuilt only when the value moves, not every frame.
                this.moneyString = money.ToString("0000");
            }
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            if (IsScoreboardShowing())
                return;
            spriteBatch.Draw(bg, position, Color.White);
            font.DrawText(spriteBatch, position + new Vector2(24, 3), moneyString, Color.White, FontRenderer.TextAlignment.Left, 0);
        }

        private bool IsScoreboardShowing()
        {
            int count = Sandbox.Self.hud.hudParts.Count;
            for (int i = 0; i < count; i++)
            {
                if (Sandbox.Self.hud.hudParts[i] is Scoreboard)
                    return true;
            }
            return false;
        }
    }
}
