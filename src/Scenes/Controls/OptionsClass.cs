/*
 * Base type for one selectable menu entry: an Object2D with a cursor anchor point, a localized
 * label, and hooks the menu calls on select, deselect, faded drawing and language refresh; the
 * base hooks do nothing.
 */
using MelneTia.Core;
using static MelneTia.Core.KeyAction;
using MelneTia.Engine;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Scenes.Controls
{
    abstract class OptionClass : Object2D
    {
        public Vector2 SelectionPosition;
        string _optionDisplayText;
        public string OptionDisplayText
        {
            get { return _optionDisplayText; }
            set { _optionDisplayText = value; }
        }
        public OptionClass(Texture2D texture)
            : base(texture)
        {
        }
        public virtual void OnSelect()
        {
        }
        public virtual void OnDeselect()
        {
        }
        public virtual void Draw(SpriteBatch sb, float alpha)
        {
        }
        public virtual void UpdateDisplayText()
        {
            // Looks up the label in the HUD strings using the key each subclass returns from
            // GetStringIndex.
            OptionDisplayText = LanguageManager.GetHUDString(GetStringIndex());
        }
        public abstract string GetStringIndex();
    }
}
