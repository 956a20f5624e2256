/*
 * Tracks the four collectible letters for the current stage and shows them in a pop-out panel.
 * GetLetter records a pickup and awards an achievement once every flag is set. Show starts a
 * 300-update countdown during which Update slides the panel in and fades collected letters up;
 * afterwards the panel eases back to its rest spot unless Sandbox is paused. ResetLetters clears
 * the flags and makes every HeroLetter in the scene visible again.
 */
using System.Collections.Generic;
using BmFont;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Core;
using MelneTia.Objects.GameObjects;

namespace MelneTia.HUD
{
    class LetterBox : HudPart
    {
        public int showCounter;
        private Texture2D bgTex;
        private Texture2D[] letterTex;
        private int tweenCounter;
        private float[] lettersAlphas;
        public Vector2 position;
        public bool visible;
        private string[] letterseNames = new string[4];
        private bool[] gotLetter = new bool[4];

        public LetterBox()
        {
            lettersAlphas = new float[4];
            // Alphas start at -0.5 so a collected letter stays invisible for the first part of its
            // fade: with a step of 0.025 it takes 20 steps to reach 0 and 60 to reach 1.
            lettersAlphas[0] = lettersAlphas[1] = lettersAlphas[2] = lettersAlphas[3] = -0.5f;
            position = new Vector2(863f, 250f);
            showCounter = 0;
            visible = true;
            bgTex = Loader.LoadTexture("Hud/noteherobox", Loader.ContentGroup.LEVEL);
            this.letterTex = new Texture2D[4];
            this.letterTex[0] = Loader.LoadTexture("Objects/h_letter", Loader.ContentGroup.LEVEL);
            this.letterTex[1] = Loader.LoadTexture("Objects/e_letter", Loader.ContentGroup.LEVEL);
            this.letterTex[2] = Loader.LoadTexture("Objects/r_letter", Loader.ContentGroup.LEVEL);
            this.letterTex[3] = Loader.LoadTexture("Objects/o_letter", Loader.ContentGroup.LEVEL);
        }

        public void ResetLetters()
        {
            // A new array clears every flag at once.
            gotLetter = new bool[4];
            lettersAlphas[0] = lettersAlphas[1] = lettersAlphas[2] = lettersAlphas[3] = -0.5f;
            List<HeroLetter> heroLetters = Sandbox.Self.GetObjects<HeroLetter>();
            for (int i = 0; i < heroLetters.Count; i++)
            {
                heroLetters[i].visible = true;
            }
        }

        public void Show()
        {
            showCounter = 300;
        }

        public void GetLetter(int index)
        {
            // index must be 0 to 3; any other value is out of range for the four-entry array and
            // throws.
            gotLetter[index] = true;
            bool globalLetter = true;
            for (int i = 0; i < gotLetter.Length; i++)
            {
                if (!gotLetter[i])
                    globalLetter = false;
            }
            // The check runs on every call, so each pickup made while all four flags are set calls
            // Achieve(44) again.
            if(globalLetter)
                AchievementSystem.Achieve(44);
        }

        public override void Update()
        {
            if (showCounter > 0)
            {
                for(int i = 0; i<4; i++)
                {
                    // Fades advance only while the panel is out, so a letter collected after the
                    // countdown does not fade in until the next Show.
                    if(gotLetter[i])
                        lettersAlphas[i] = lettersAlphas[i].StepTowards(1, 0.025f);
                }
                showCounter--;
                tweenCounter = tweenCounter.StepTowards(30, 1);
                // The slide subtracts an eased change of 870 - 756 = 114 from the rest X of 863
                // over 30 ticks.
                position.X = 863 - (int)Tween.BackEaseOut(tweenCounter, 0, (870 - 756), 30);
            }
            else
            {
                tweenCounter = 0;
                if (!Sandbox.Self.paused)
                {
                    position = position.StepTowards(new Vector2(863, 250), 4f);
                }
            }
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!visible)
                return;
            spriteBatch.Draw(bgTex, position, Color.White);
            // Each letter has its own offset: x is 14, 37, 56 and 74, and y is 6, 5, 5 and 4, for
            // indices 0 to 3.
            for (int i = 0; i < 4; i++)
            {
                if (i == 0 && gotLetter[0])
                    spriteBatch.Draw(this.letterTex[i], position + new Vector2(14 + (20 * i), 6), Color.White * this.lettersAlphas[i]);
                if (i == 1)
                {
                    if (gotLetter[1])
                        spriteBatch.Draw(this.letterTex[i], position + new Vector2(14 + (23 * i), 5), Color.White * this.lettersAlphas[i]);
                }
                else if (i == 2)
                {
                    if (gotLetter[2])
                        spriteBatch.Draw(this.letterTex[i], position + new Vector2(14 + (21 * i), 5), Color.White * this.lettersAlphas[i]);
                }
                else if (i == 3 && gotLetter[3])
                    spriteBatch.Draw(this.letterTex[i], position + new Vector2(14 + (20 * i), 4), Color.White * this.lettersAlphas[i]);
            }
        }
    }
}
