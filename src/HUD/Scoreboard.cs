using System.IO;
using BmFont;
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Scenes;
using MelneTia.src.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.HUD
{
    // Resumo do fim de ato: tempo, ouro e notas; ao confirmar, o Sandbox troca de fase
    class Scoreboard : HudPart
    {
        private Texture2D bg;
        private FontRenderer font;
        private int goldAtStart;
        private int gold;
        private int notes;
        private float alpha;
        private int counter;
        private bool finished;

        public Scoreboard()
        {
            bg = Loader.LoadTexture("Hud/scoreboard", Loader.ContentGroup.LEVEL);
            font = new FontRenderer(FontLoader.Load(new StreamReader("Content/Fonts/iso8_16.fnt").BaseStream), Loader.LoadTexture("Fonts/iso8_16_0", Loader.ContentGroup.LEVEL));
            goldAtStart = Save.StageSave.saveInfo.gold;
        }

        public void CalculateFinalScore()
        {
            StageTimeCounter.StopTime();
            Save.CurrentSave = Save.StageSave;
            gold = Save.StageSave.saveInfo.gold - goldAtStart;
            notes = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Save.StageSave.saveInfo.globalSwitches.GetSwitchValue("F" + Sandbox.Self.currentWorld + "A" + Sandbox.Self.currentStage + "MN" + i))
                    notes++;
            }
            counter = 0;
            alpha = 0;
            if (!Sandbox.Self.hud.hudParts.Contains(this))
                Sandbox.Self.hud.hudParts.Add(this);
        }

        public override void Update()
        {
            alpha = alpha.StepTowards(1f, 0.05f);
            counter++;
            if (!finished && counter > 60 && Controller.IsSelectPressed())
            {
                finished = true;
                Save.SaveGame();
                Sandbox.Self.changingStage = true;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Vector2 center = new Vector2(Layout.FullSize.CenterX, Layout.FullSize.CenterY);
            spriteBatch.Draw(bg, center - new Vector2(bg.Width / 2, bg.Height / 2), Color.White * alpha);
            float progress = MathHelper.Min(counter / 60f, 1f);
            Color color = Color.White * alpha;
            font.DrawText(spriteBatch, center + new Vector2(0, -50), LanguageManager.GetHUDString("score_title"), color, FontRenderer.TextAlignment.Center, 0);
            font.DrawText(spriteBatch, center + new Vector2(0, -22), LanguageManager.GetHUDString("score_time") + " " + StageTimeCounter.GetTimeString(progress), color, FontRenderer.TextAlignment.Center, 0);
            font.DrawText(spriteBatch, center + new Vector2(0, -4), LanguageManager.GetHUDString("score_gold") + " " + (int)(gold * progress) + "/" + Sandbox.coinsTotal, color, FontRenderer.TextAlignment.Center, 0);
            font.DrawText(spriteBatch, center + new Vector2(0, 14), LanguageManager.GetHUDString("score_notes") + " " + notes + "/3", color, FontRenderer.TextAlignment.Center, 0);
            if (counter > 60)
                font.DrawText(spriteBatch, center + new Vector2(0, 42), LanguageManager.GetHUDString("score_continue"), color, FontRenderer.TextAlignment.Center, 0);
        }
    }
}
