/*
 * An on/off option entry drawn as a text label, an empty box, and a filled box laid over it while
 * checked. Selecting toggles the state, calls onCheck or onUncheck to match the new state, and
 * plays a sound. While disabled it ignores input and draws dimmed. GetStringIndex maps the name
 * given in the constructor to a localization key.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BmFont;
using System.IO;
using MelneTia.Core;

namespace MelneTia.Scenes
{
    class Checkbox : OptionClass
    {
        public Action onCheck;
        public Action onUncheck;
        Object2D checkedTexture;
        FontRenderer font;
        Color cor;
        /// <summary>
        /// Private state; outside code learns about changes only through the two callbacks.
        /// </summary>
        bool isChecked;

        public Checkbox(bool isChecked, string name) : base(Loader.LoadTexture("Menu/Options/quadradovazio", Loader.ContentGroup.LEVEL))
        {
            this.setOrigin(0, 0.5f);
            this.isChecked = isChecked;
            checkedTexture = new Object2D(Loader.LoadTexture("Menu/Options/quadradocheio", Loader.ContentGroup.LEVEL));
            checkedTexture.setOrigin(0, 0.5f);
            // Each checkbox builds its own FontRenderer from the font descriptor file and its page
            // texture.
            font = new FontRenderer(FontLoader.Load(new StreamReader("Content/Fonts/c64_8.fnt").BaseStream), Loader.LoadTexture("Fonts/c64_8_0", Loader.ContentGroup.LEVEL));
            // Fixed label colour; Draw multiplies it by the frame's alpha.
            cor = new Color(67,34,35);
            this.name = name;
            selectionPosition = Position + new Vector2(-98, 0);
        }

        public override void Update(GameTime gameTime)
        {
            // Updated before the enable check, so the marker tracks position even while the entry
            // is disabled.
            selectionPosition = Position + new Vector2(-98, 0);

            if (!enable) return;
            if (Controller.IsSelectPressed())
            {
                // The state flips before the callbacks run. A box that was unchecked fires
                // onCheck, and one that was checked fires onUncheck.
                isChecked = !isChecked;
                if (isChecked && onCheck != null)
                    onCheck();
                else if (!isChecked && onUncheck != null)
                    onUncheck();
                SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(.45f);
            }


        }

        public override void Draw(SpriteBatch spriteBatch, float alpha)
        {
            // For example, a menu alpha of 1 becomes 0.6 here, and that value is used for the
            // label, the filled box and the frame alike.
            if (!enable)
                alpha *= .6f;
            font.DrawText(spriteBatch, Position + new Vector2(-90, -4), OptionDisplayText, cor * alpha, FontRenderer.TextAlignment.Left);
            if (isChecked)
            {
                checkedTexture.alpha = alpha;
                // The filled box is placed 2 px right of the frame's origin.
                checkedTexture.Position = Position + new Vector2(2, 0);
                checkedTexture.Draw(spriteBatch);
            }
            this.alpha = alpha;
            base.Draw(spriteBatch);
        }
        public override string GetStringIndex()
        {
            // Any name not listed falls back to "null_entry", the same key the button entries
            // return.
            switch (name)
            {
                case "Tela Cheia":
                    return "options_fullscreen";
                case "Legendas":
                    return "options_subtitles";
                case "Vibracao":
                    return "options_vibration";
                default:
                    return "null_entry";
            }
        }
    }
}
