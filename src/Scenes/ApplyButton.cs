/*
 * An options-menu entry that commits the current settings. When select is pressed it applies the
 * options, writes them to storage and plays a confirm sound. It then returns either to the pause
 * overlay or, when no Pause was given, to the main menu. UpdateDisplayText reloads its
 * language-dependent texture so the image follows the active language.
 */
using MelneTia.Core;
using MelneTia.HUD;

namespace MelneTia.Scenes 
{
    class ApplyButton : OptionClass
    {
        Pause pause;
        string TexturePath = "Menu/Options/voltar";
        public ApplyButton(Pause pause) : base(Loader.LoadLanguageDependentTexture("Menu/Options/voltar", Loader.ContentGroup.LEVEL))
        {
            this.pause = pause;
            selectionPosition = Position + new Microsoft.Xna.Framework.Vector2(-44, -8);
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Recomputed every frame so the selection marker follows Position even if the menu
            // moves this entry after construction.
            selectionPosition = Position + new Microsoft.Xna.Framework.Vector2(-44, -8);
            if (Controller.IsSelectPressed())
            {
                Save.ApplyOptions();
                Save.SaveOptions();
                SoundManager.PlaySound("Confirm 2", false, ChannelGroupManager.GlobalSound).setVolume(.7f);
                // A null pause selects the main-menu route.
                if(pause != null)
                {
                    pause.currentState = Pause.State.Opening;
                }
                else
                {
                    Menu.SetSubMenu(Menu.SubMenu.MainMenu);
                }
            }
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
