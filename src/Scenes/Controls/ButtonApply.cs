/*
 * Confirms edited control bindings. When select is pressed during Update, it copies the bindings
 * being edited into the live controller actions, saves them, rebuilds the HUD tooltip buttons and
 * returns to the options view. In the Sandbox scene it does this by switching the options state;
 * in any other scene it restarts the options and selects the options submenu. It then plays a
 * confirm sound. Draw only applies the given alpha before the base draw.
 */
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Scenes.Controls
{
    class ApplyButton : OptionClass
    {
        InGameOptions options;

        public ApplyButton(InGameOptions options, Vector2 offset)
            : base(Loader.LoadTexture("Menu/Controles/botoes", Loader.ContentGroup.LEVEL))
        {
            this.options = options;
            this.SelectionPosition = new Vector2(400, 268);
            this.offset = offset;
        }

        private string TexturePath = "Menu/Controles/botoes";

        Vector2 offset;

        public override void Update(GameTime gameTime)
        {
            // Overwrites the fixed position set in the constructor on every update, so the
            // selection marker follows the button's current Position plus the offset it was given.
            SelectionPosition = Position + offset;

            if (Controller.IsSelectPressed())
            {
                MelneTia.Core.Controller.actions = InGameControlls.actions;
                Save.SaveControls();

                MelneTia.HUD.ControllToolTip.ReInitializeButtons();

                if (SceneManager.current is Sandbox)
                {
                    options.optionState = InGameOptions.OptionsState.InOptions;
                }
                else
                {
                    options.Start();
                    Menu.SetSubMenu(Menu.SubMenu.Options);
                }
                SoundManager.PlaySound("Confirm 2", false, ChannelGroupManager.GlobalSound).setVolume(0.7f);
            }
        }

        public override void Draw(SpriteBatch sb, float alpha)
        {
            this.alpha = alpha;

            base.Draw(sb);
        }

        public override void UpdateDisplayText()
        {
            // Reloads the button image through the language-dependent loader, using the same path
            // the constructor loaded it from.
            texture = Loader.LoadLanguageDependentTexture(TexturePath, Loader.ContentGroup.LEVEL);
        }

        public override string GetStringIndex()
        {
            return "null_entry";
        }
    }
}
