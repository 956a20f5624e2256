/*
 * Runs the title menu as a scene that owns five submenus and switches between them with a
 * burning-paper shader transition. SetSubMenu starts the target submenu, keeps the outgoing one
 * and enters the TRANSITIONING state. Update then raises a burn level until it passes 8 and
 * returns to UPDATE, while Draw composites the outgoing submenu burning away over the incoming
 * one. Each submenu draws into its own texture, which Draw copies onto the HUD render target
 * beneath the front background art.
 */
#region

using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;
using MelneTia.Core.SceneManagement;
using MelneTia.Scenes.SubMenus;
using MelneTia.Scenes;
using MelneTia.HUD;
#endregion

namespace MelneTia.Scenes
{
    /// <summary>
    ///   The main menu.
    /// </summary>
    internal class Menu : SceneBase
    {
        private Texture2D _bgFront;
        private Texture2D _mask;
        #region Static Fields
        /// <summary>
        ///   The current submenu shown.
        /// </summary>
        static SubMenus.SceneBaseSubMenu currentSubMenu;
        /// <summary>
        /// Holds the outgoing submenu during a transition. It is set to null when the transition
        /// ends, so it is only valid in TRANSITIONING.
        /// </summary>
        static SubMenus.SceneBaseSubMenu lastSubMenu;

        private Effect _transitionEffect;
        /// <summary>
        /// Burn level passed to the shader; SetSubMenu resets it to -2.5 and Update raises it.
        /// </summary>
        static float transition;

        public static bool LoadVideo = true;

        //submenus
        static SubMenus.MainMenu MainMenu = new SubMenus.MainMenu();
        static SubMenus.Armory Armory = new SubMenus.Armory();
        static SaveSelect SaveSelect = new SaveSelect();
        static Options Options = new Options();
        static Controlls Controlls = new Controlls();

        /// <summary>
        /// Static so that the static SetSubMenu can change it.
        /// </summary>
        static MenuState menuState = MenuState.UPDATE;
        public override void Start(params int[] parameters)
        {
            _transitionEffect = Loader.Load<Effect>("Shaders/BurningPaper", Loader.ContentGroup.LEVEL);
            _bgFront = Loader.Load<Texture2D>(@"Menu/bg", Loader.ContentGroup.LEVEL);
            _mask = Loader.Load<Texture2D>(@"clouds", Loader.ContentGroup.LEVEL);


            // The title music is created in loop mode and played on the scene music channel group.
            SoundManager.CreateSound("video1", "Content/Sound/All/startloop2.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            SoundManager.PlaySound("video1", false, ChannelGroupManager.SceneMusic);

            // Each Start replaces the submenus from the static initialisers with fresh instances,
            // and MainMenu is started directly with no transition.
            Armory = new SubMenus.Armory();
            SaveSelect = new SaveSelect();
            Options = new Options();
            Controlls = new Controlls();
            currentSubMenu = MainMenu = new SubMenus.MainMenu();
            currentSubMenu.Start();

            ControllToolTip.Initialize();
            ControllToolTip.Show();
            transitioningIn = true;
        }

        public static MenuState GetMenuState()
        {
            return menuState;
        }
        public override void Update(GameTime gameTime)
        {
            UpdateTransition();

            switch (menuState)
            {
                case MenuState.TRANSITIONING:
                    // Both submenus keep updating during the transition but with input locked, so
                    // neither reacts to keys.
                    currentSubMenu.lockControls = lastSubMenu.lockControls = true;
                    currentSubMenu.Update(gameTime);
                    lastSubMenu.Update(gameTime);

                    // Each frame moves 2% of the remaining distance toward 16. From -2.5 the first
                    // step gives -2.5 + 0.02 × 18.5 = -2.13, and the transition ends once the
                    // value passes 8, well before it reaches 16.
                    transition = MathHelper.Lerp(transition, 16f, 0.02f);
                    if (transition > 8.0f)
                    {
                        menuState = MenuState.UPDATE;
                        currentSubMenu.lockControls = false;
                        // Only the new submenu is unlocked; the old reference is dropped.
                        lastSubMenu = null;
                    }
                    break;
                case MenuState.UPDATE:
                    currentSubMenu.Update(gameTime);
                    break;
                default:
                    break;
            }
        }

        public static void SetSubMenu(SubMenu subMenu)
        {
            // MainMenu is the default for any value that has no case below.
            SceneBaseSubMenu newSubMenu = MainMenu;

            switch (subMenu)
            {
                case SubMenu.MainMenu:
                    newSubMenu = MainMenu;
                    break;

                case SubMenu.Armory:
                    newSubMenu = Armory;
                    break;

                case SubMenu.SaveSelect:
                    newSubMenu = SaveSelect;
                    break;

                case SubMenu.Options:
                    newSubMenu = Options;
                    break;

                case SubMenu.Controlls:
                    newSubMenu = Controlls;
                    break;
            }
            // The new submenu is started before the swap, and the previous one is kept so both can
            // be updated and drawn during the transition.
            newSubMenu.Start();

            lastSubMenu = currentSubMenu;
            currentSubMenu = newSubMenu;
            menuState = MenuState.TRANSITIONING;

            // Every transition restarts from -2.5, so the lerp in Update always runs the same
            // course.
            transition = -2.5f;
        }

        internal static void SetInGameControllsOnControllSubScene(Scenes.Controls.InGameControlls inGameControlls)
        {
            Controlls.SetInGameControlls(inGameControlls);
        }

        internal static void SetInGameOptionsOnOptionsSubScene(Scenes.InGameOptions inGameOptions)
        {
            Options.SetInGameOptions(inGameOptions);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            switch (menuState)
            {
                case MenuState.TRANSITIONING:
                    // Each submenu renders to its own texture first. These draws must come before
                    // the render target is switched to the HUD target.
                    lastSubMenu.Draw(spriteBatch);
                    Texture2D last = lastSubMenu.GetTexture();
                    currentSubMenu.Draw(spriteBatch);
                    Texture2D curr = currentSubMenu.GetTexture();

                    HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);
                    // Cleared to transparent here, unlike the black clear in UPDATE.
                    HeroGame.Self.GraphicsDevice.Clear(Color.Transparent);
                    spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);
                    spriteBatch.Draw(curr, Vector2.Zero, Color.White);
                    spriteBatch.End();
                    // In a non-immediate sort mode the effect is applied at End, so parameters set
                    // after Begin still reach this draw. The outgoing texture goes through the
                    // shader, over the plain incoming one.
                    spriteBatch.Begin(SpriteSortMode.Texture, BlendState.AlphaBlend, SamplerState.LinearClamp,
                        null, null, _transitionEffect);
                    _transitionEffect.Parameters["MaskTexture"].SetValue(_mask);
                    _transitionEffect.Parameters["burnLevel"].SetValue(transition);
                    _transitionEffect.Parameters["glowColor"].SetValue(new Vector4(0.73f, 0.14f, 0, 1));
                    _transitionEffect.Parameters["burnK"].SetValue(10.0f);
                    spriteBatch.Draw(last, Vector2.Zero, Color.White);
                    spriteBatch.End();

                    spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);
                    // The front background art is drawn last, over both submenus.
                    spriteBatch.Draw(_bgFront, Vector2.Zero, Color.White);
                    spriteBatch.End();

                    break;
                case MenuState.UPDATE:
                    currentSubMenu.Draw(spriteBatch);
                    Texture2D texture = currentSubMenu.GetTexture();
                    HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);
                    HeroGame.Self.GraphicsDevice.Clear(Color.Black);

                    spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);
                    spriteBatch.Draw(texture, Vector2.Zero, Color.White);

                    spriteBatch.Draw(_bgFront, Vector2.Zero, Color.White);
                    spriteBatch.End();
                    break;
                default:
                    break;
            }

            // The overlay is drawn after either branch, on top of everything else.
            DrawOverlay(spriteBatch);
        }

        /// <summary>
        /// Terminates all five submenus, whether or not they were shown.
        /// </summary>
        public override void Terminate(bool releaseSounds, SceneBase nextScene = null)
        {
            base.Terminate(releaseSounds, nextScene);
            MainMenu.Terminate();
            Armory.Terminate();
            SaveSelect.Terminate();
            Options.Terminate();
            Controlls.Terminate();
        }
        /// <summary>
        /// Names which of the static submenu instances SetSubMenu switches to.
        /// </summary>
        public enum SubMenu
        {
            MainMenu,
            Armory,
            SaveSelect,
            Options,
            Controlls,
        }

        /// <summary>
        /// TRANSITIONING while two submenus are composited; UPDATE while only the current one runs
        /// and draws.
        /// </summary>
        public enum MenuState
        {
            TRANSITIONING,
            UPDATE
        }

        #endregion

       
    }
}
