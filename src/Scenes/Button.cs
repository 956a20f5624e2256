/*
 * A generic option entry whose visible image is an inner Object2D, while the base OptionClass is
 * built with no texture. Selecting it calls the optional OnCheck callback and plays a confirm
 * sound. Draw pushes the same alpha into both the inner image and the base before drawing them.
 * UpdateDisplayText reloads the image for the current language.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BmFont;
using MelneTia.Core;
using MelneTia.Engine;

namespace MelneTia.Scenes
{
    class Button : OptionClass
    {
        public Action OnCheck;
        Object2D _realObj;
        string _texturePath;
        public Button(string texturePath, Vector2 pos) : base(null)
        {
            _texturePath = texturePath;
            // Position still holds its default value here, because it is assigned below; Update
            // recomputes the marker from the real position on every frame.
            selectionPosition = Position + new Vector2(-98, 0);
            _realObj = new Object2D(Loader.LoadTexture(LanguageManager.GetLanguageDependentFileName(_texturePath), Loader.ContentGroup.LEVEL));
            _realObj.Position = pos;
            // Left-middle origin, shifted 90 px left of pos, so the image extends rightward from a
            // point left of the entry's anchor.
            _realObj.setOrigin(0, .5f);
            Position = pos;
            _realObj.Position.X -= 90;
        }

        public override void Update(GameTime gameTime)
        {

            if (Controller.IsSelectPressed())
            {
                // A null callback is skipped, but the sound still plays.
                if (OnCheck != null)
                    OnCheck();
                SoundManager.PlaySound("Confirm 2", false, ChannelGroupManager.GlobalSound).setVolume(.45f);
            }
            selectionPosition = Position + new Vector2(-98, 0);
        }

        public override void Draw(SpriteBatch spriteBatch, float alpha)
        {
            _realObj.alpha = alpha;
            this.alpha = alpha;
            _realObj.Draw(spriteBatch);
            base.Draw(spriteBatch);
        }

        public override void UpdateDisplayText()
        {
            // The inner image is swapped first, then the base refreshes its own text.
            _realObj.texture = Loader.LoadTexture(LanguageManager.GetLanguageDependentFileName(_texturePath), Loader.ContentGroup.LEVEL);
            base.UpdateDisplayText();
        }
        public override string GetStringIndex()
        {
            return "null_entry";
        }
    }
}
