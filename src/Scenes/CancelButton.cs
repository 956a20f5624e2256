/*
 * An options entry that discards unsaved edits. On select it reloads the stored options and
 * restores the language from them. It then rebuilds the controller tooltips and reapplies the
 * options. Finally it returns to the pause overlay, or to the main menu when no Pause was given,
 * and plays the cancel sound.
 */
using MelneTia.Core;
using MelneTia.HUD;

namespace MelneTia.Scenes
{
    class CancelButton : OptionClass
    {
        Pause pause;
        string TexturePath = "Menu/Options/voltar";
        public CancelButton(Pause pause) : base(Loader.LoadLanguageDependentTexture("Menu/Options/voltar", Loader.ContentGroup.LEVEL))
        {
            this.pause = pause;
            selectionPosition = Position + new Microsoft.Xna.Framework.Vector2(-40, 8);
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (Controller.IsSelectPressed())
            {
                // This must come first: the language switch and ApplyOptions both read
                // Save.CurrentOptions, so they see the restored values instead of the edited ones.
                Save.LoadOptions();
                Engine.LanguageManager.SetActualLanguage(Save.CurrentOptions.Language);
                // Runs after the language is restored, so the rebuilt tooltips match it.
                ControllToolTip.ReInitializeButtons();
                Save.ApplyOptions();
                if(pause != null)
                {
                    pause.currentState = Pause.State.Opening;
                }
                else
                {
                    Menu.SetSubMenu(Menu.SubMenu.MainMenu);
                }
                SoundManager.PlaySound("Cancel", false, ChannelGroupManager.GlobalSound).setVolume(.55f);
            }
            // The marker offset here is (-40, 8), against (-44, -8) for ApplyButton.
            selectionPosition = Position + new Microsoft.Xna.Framework.Vector2(-40, 8);
        }

        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch sb, float alpha)
        {
            this.alpha = alpha;
            base.Draw(sb);
        }

        public override void UpdateDisplayText()
        {
            texture = Loader.LoadLanguageDependentTexture(TexturePath, Loader.ContentGroup.LEVEL);
        }

        public override string GetStringIndex()
        {
            return "null_entry";
        }
    }
}
