/*
 * Menu entry that leaves the controls screen when select is pressed. It first calls
 * Save.LoadControls, then goes back to the in-game options state if the current scene is a
 * Sandbox, or restarts the options and opens the menu's options submenu otherwise, and plays a
 * cancel sound. Draw only stores the alpha and renders nothing. The texture is replaced by its
 * language-dependent version each time the display text is refreshed.
 */
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Scenes.Controls
{
    class CancelButton : OptionClass
    {
        InGameOptions options;

        public CancelButton(InGameOptions options)
            : base(Loader.LoadTexture("Menu/Controles/botoes", Loader.ContentGroup.LEVEL))
        {
            this.options = options;
            this.SelectionPosition = Position + new Vector2(-4, 0); 
        }
         
        private string TexturePath = "Menu/Controles/botoes";

        public override void Update(GameTime gameTime)
        {
            if (Controller.IsSelectPressed())
            {
                // Save.LoadControls runs before the screen is left, so whatever it restores is
                // already in place when the options screen resumes.
                Save.LoadControls();
                if (SceneManager.current is Sandbox)
                {
                    options.optionState = InGameOptions.OptionsState.InOptions;
                }
                else
                {
                    options.Start();
                    Menu.SetSubMenu(Menu.SubMenu.Options);
                }
                SoundManager.PlaySound("Cancel", false, ChannelGroupManager.GlobalSound).setVolume(0.55f);
            }
             
            // Recomputed every frame so the selection marker stays 4 pixels left of Position even
            // if Position changes after construction.
            SelectionPosition = Position + new Vector2(-4, 0);
        }

        public override void Draw(SpriteBatch sb, float alpha)
        {
            this.alpha = alpha;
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
