using BmFont;
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.HUD
{
    // Total de notas musicais do jogo base
    class MusicBox : HudPart
    {
        public int showCounter;
        public Vector2 position;
        public bool visible;
        private Texture2D bgTex;
        private FontRenderer font;
        private int musicNotes;
        private int tweenCounter;

        public MusicBox()
        {
            position = new Vector2(914f, 162f);
            visible = true;
            bgTex = Loader.LoadTexture("Hud/musicbox", Loader.ContentGroup.LEVEL);
            font = new FontRenderer(FontLoader.Load(new System.IO.StreamReader("Content/Fonts/OldWizard_16.fnt").BaseStream), Loader.LoadTexture("Fonts/OldWizard_16_0", Loader.ContentGroup.HUD));
            musicNotes = SwitchesValuesHelper.CountBaseGameMusicNotes(Save.StageSave);
        }

        public void Show()
        {
            showCounter = 300;
        }

        public void IncrementMusicNotes()
        {
            musicNotes++;
        }

        public override void Update()
        {
            if (showCounter > 0)
            {
                showCounter--;
                tweenCounter = tweenCounter.StepTowards(30, 1);
                position.X = 914 - (int)Tween.BackEaseOut(tweenCounter, 0, 358, 30);
            }
            else
            {
                tweenCounter = 0;
                if (!Sandbox.Self.paused)
                {
                    position = position.StepTowards(new Vector2(914, 162), 4f);
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!visible)
                return;
            spriteBatch.Draw(bgTex, position, Color.White);
            font.DrawText(spriteBatch, position + new Vector2(32, 6), "x" + musicNotes, Color.White, FontRenderer.TextAlignment.Left, 0);
        }
    }
}
