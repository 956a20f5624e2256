using BmFont;
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.HUD
{
    // Moedas do heroi juntadas
    class TokenBox : HudPart
    {
        public int ShowCounter;
        public Vector2 Position;
        public bool visible;
        private Texture2D bgTex;
        private FontRenderer font;
        private int tweenCounter;

        public TokenBox()
        {
            Position = new Vector2(855f, 162f);
            visible = true;
            bgTex = Loader.LoadTexture("Hud/tokenbox", Loader.ContentGroup.LEVEL);
            font = new FontRenderer(FontLoader.Load(new System.IO.StreamReader("Content/Fonts/OldWizard_16.fnt").BaseStream), Loader.LoadTexture("Fonts/OldWizard_16_0", Loader.ContentGroup.HUD));
        }

        public void Show()
        {
            ShowCounter = 300;
        }

        public override void Update()
        {
            if (ShowCounter > 0)
            {
                ShowCounter--;
                tweenCounter = tweenCounter.StepTowards(30, 1);
                Position.X = 855 - (int)Tween.BackEaseOut(tweenCounter, 0, 106, 30);
            }
            else
            {
                tweenCounter = 0;
                if (!Sandbox.Self.paused)
                {
                    Position = Position.StepTowards(new Vector2(855, 162), 4f);
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!visible)
                return;
            spriteBatch.Draw(bgTex, Position, Color.White);
            font.DrawText(spriteBatch, Position + new Vector2(32, 6), "x" + Save.StageSave.saveInfo.heroTokens, Color.White, FontRenderer.TextAlignment.Left, 0);
        }
    }
}
