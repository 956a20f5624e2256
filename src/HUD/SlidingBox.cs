using BmFont;
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.HUD
{
    // Caixa do HUD que desliza para dentro da tela quando mostrada e depois volta ao lugar
    abstract class SlidingBox : HudPart
    {
        public int showCounter;
        public Vector2 position;
        private Texture2D bgTex;
        private Vector2 home;
        private int slide;
        private int tweenCounter;

        protected SlidingBox(Vector2 home, int slide, Texture2D bg)
        {
            this.home = home;
            this.slide = slide;
            position = home;
            bgTex = bg;
        }

        public void Show()
        {
            showCounter = 300;
        }

        public override void Update()
        {
            if (showCounter > 0)
            {
                showCounter--;
                tweenCounter = tweenCounter.StepTowards(30, 1);
                position.X = home.X - (int)Tween.BackEaseOut(tweenCounter, 0, slide, 30);
            }
            else
            {
                tweenCounter = 0;
                if (!Sandbox.Self.paused)
                {
                    position = position.StepTowards(home, 4f);
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(bgTex, position, Color.White);
        }
    }

    // Caixa com um contador "xN"
    abstract class CountBox : SlidingBox
    {
        private FontRenderer font;

        protected CountBox(Vector2 home, int slide, Texture2D bg) : base(home, slide, bg)
        {
            font = new FontRenderer(FontLoader.Load(new System.IO.StreamReader("Content/Fonts/OldWizard_16.fnt").BaseStream), Loader.LoadTexture("Fonts/OldWizard_16_0", Loader.ContentGroup.HUD));
        }

        protected abstract int Count { get; }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            font.DrawText(spriteBatch, position + new Vector2(32, 6), "x" + Count, Color.White, FontRenderer.TextAlignment.Left, 0);
        }
    }
}
