/*
 * Runs a skin-choosing submenu where the player scrolls a looping list of skins, marks one they
 * are allowed to use, and then either saves it and returns to the main menu or leaves without
 * saving. Start loads the font, textures, sword cursor animation and sounds, and points both skin
 * indexes at the saved skin. Update animates the cursor and, unless controls are locked, runs
 * three steps in order: input, cursor placement and confirmation. Draw renders into the render
 * target rt, showing nine rows around the browsed skin and head and preview images that depend on
 * the focused option.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Core;
using MelneTia.Core.SceneManagement;

namespace MelneTia.Scenes.SubMenus
{
    class Armory : SceneBaseSubMenu
    {
        /// <summary>
        /// Where the cursor can rest: the skin list, the save button or the exit button.
        /// </summary>
        private enum ArmoryOptions
        {
            SKINS_SELECTION,
            SAVE,
            EXIT
        }
        private BmFont.FontRenderer _font;
        private Animation sword;
        private Vector2 swordPosition;
        private Vector2 swordOffset;
        private Texture2D bg, preview;
        private Texture2D arrow;
        private Texture2D head;
        private Object2D buttons;
        private Object2D selection;

        private ArmoryOptions currentArmoryOption;
        /// <summary>
        /// The marked skin, which is highlighted in the list and written to the options on SAVE.
        /// currentSkin is only the row under the cursor.
        /// </summary>
        private int currentSelectedSkin;
        private int currentSkin;

        public override void Start(params int[] parameters)
        {
            // The bitmap font is built from the .fnt descriptor, read through the StreamReader's
            // base stream, together with its page texture.
            _font = new BmFont.FontRenderer(BmFont.FontLoader.Load(new StreamReader(@"Content/Fonts/c64_8.fnt").BaseStream), Loader.LoadTexture("Fonts/c64_8_0", Loader.ContentGroup.LEVEL));

            sword = new Animation(Loader.LoadTexture("Mapa/cursor", Loader.ContentGroup.MENU));
            // Each frame is one sixth of the sheet width. "idle" holds frame 0 for five steps and
            // then plays frames 1 to 5. "enfiando" shows only frame 0 and is never set here.
            sword.AddAnimationC("idle", sword.spriteSheet.Width / 6, sword.spriteSheet.Height, new int[] { 0, 0, 0, 0, 0, 1, 2, 3, 4, 5 }, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            sword.AddAnimationC("enfiando", sword.spriteSheet.Width / 6, sword.spriteSheet.Height, new int[] { 0 }, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            sword.SetAnimation("idle", false);
            swordPosition = Vector2.Zero;
            sword.rotation = MathHelper.ToRadians(-90);
            swordOffset = new Vector2(0, 8);

            arrow = Loader.LoadTexture("Menu/Armario/armario_seta", Loader.ContentGroup.LEVEL);
            selection = new Object2D(Loader.LoadTexture("Menu/Armario/op_selecao", Loader.ContentGroup.MENU));
            // The highlight is drawn at the same point as the center-aligned row text, so it sits
            // behind the marked name.
            selection.setOrigin(0.5f, 0.25f);
            selection.ScaleX = 0.8f;

            bg = Loader.LoadLanguageDependentTexture("Menu/Armario/armario_bg", Loader.ContentGroup.MENU);
            buttons = new Object2D(Loader.LoadLanguageDependentTexture("Menu/Armario/botoes", Loader.ContentGroup.MENU));
            buttons.Position = new Vector2(556, 265);

            currentSkin = 0;
            // Browsed and marked index both start on the saved skin, so the list opens centered on
            // it with the highlight on the middle row.
            currentSkin = currentSelectedSkin = SkinManager.GetSkinIndex(Save.CurrentOptions.skin);
            
            currentArmoryOption = ArmoryOptions.SKINS_SELECTION;

            SoundManager.CreateSound("Selection", "Content/Sound/Hud/Selection.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Confirm 2", "Content/Sound/Hud/Confirm 2.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Cancel", "Content/Sound/Hud/Cancel.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            base.Start(parameters);
        }
        public override void Update(GameTime gameTime)
        {
            // The cursor keeps animating even while controls are locked.
            sword.Update();
            if (lockControls)
                return;

            // Input is handled first so the cursor position and the selection react in the same
            // frame.
            verifyOptionChange();
            verifyOptionPosition();
            verifyOptionSelection();
        }

        private void verifyOptionChange()
        {
            if (Controller.KeyPressed(KeyAction.Command.UP))
            {
                // Up or down while a button is focused only returns focus to the list, without
                // moving the skin.
                if (currentArmoryOption == ArmoryOptions.SKINS_SELECTION)
                {
                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(.45f);
                    currentSkin--;
                    // Loop is given the last valid index, Count-1, as its bound, so moving past
                    // either end keeps the index inside the skin list.
                    currentSkin = ExtensionMethods.Loop(currentSkin, SkinManager.Count-1);
                }
                else
                    currentArmoryOption = ArmoryOptions.SKINS_SELECTION;
            }
            else if (Controller.KeyPressed(KeyAction.Command.DOWN))
            {
                if (currentArmoryOption == ArmoryOptions.SKINS_SELECTION)
                {
                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(.45f);
                    currentSkin++;
                    currentSkin = ExtensionMethods.Loop(currentSkin, SkinManager.Count - 1);
                }
                else
                    currentArmoryOption = ArmoryOptions.SKINS_SELECTION;
            }
            else if (Controller.KeyPressed(KeyAction.Command.LEFT)) {
                SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(.45f);
                // Left toggles between the two buttons: from the list or from EXIT it goes to
                // SAVE, and from SAVE it goes to EXIT.
                if (currentArmoryOption == ArmoryOptions.EXIT)
                    currentArmoryOption = ArmoryOptions.SAVE;
                else if (currentArmoryOption == ArmoryOptions.SKINS_SELECTION)
                    currentArmoryOption = ArmoryOptions.SAVE;
                else
                    currentArmoryOption = ArmoryOptions.EXIT;
            }
            else if (Controller.KeyPressed(KeyAction.Command.RIGHT) || Controller.IsBackPressed()) {
                SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(.45f);
                // Right and back share this branch. From the list they jump to EXIT, so pressing
                // back and then select leaves the armory.
                if (currentArmoryOption == ArmoryOptions.EXIT)
                    currentArmoryOption = ArmoryOptions.SAVE;
                else if (currentArmoryOption == ArmoryOptions.SAVE)
                    currentArmoryOption = ArmoryOptions.EXIT;
                else
                    currentArmoryOption = ArmoryOptions.EXIT;
            }
        }
        private void verifyOptionPosition()
        {
            switch (currentArmoryOption)
            {
                case ArmoryOptions.SKINS_SELECTION:
                    swordPosition.X = 553;
                    swordPosition.Y = 156;
                    // Puts the sword left of the centered name: half the measured width plus 44
                    // px. For example, an 80 px name gives an offset of -84, so the sword is drawn
                    // at x 469.
                    swordOffset.X = -_font.MeasureString(SkinManager.GetSkin(currentSkin).GetName()) / 2 + -44;
                    swordOffset.Y = 12;
                    break;
                case ArmoryOptions.SAVE:
                    swordOffset.X = -44;
                    swordOffset.Y = 8;
                    // The buttons image is placed at (556, 265). SAVE puts the cursor at x 484 and
                    // EXIT at x 587, each with a -44 offset.
                    swordPosition = new Vector2(484, 265);
                    break;
                case ArmoryOptions.EXIT:
                    swordOffset.X = -44;
                    swordOffset.Y = 8;
                    swordPosition = new Vector2(587, 265);
                    break;
            }
        }
        private void verifyPreviewTexture()
        {
             // The preview follows the focus: the browsed skin while in the list, the marked skin
             // on SAVE, and on EXIT the skin already in the options, which is the one kept if the
             // player leaves.
             switch (currentArmoryOption)
             {
                 case ArmoryOptions.SKINS_SELECTION:
                     head = SkinManager.GetSkin(currentSkin).HeadTexture;
                     preview = SkinManager.GetSkin(currentSkin).PreviewTexture;
                     break;
                 case ArmoryOptions.SAVE:
                     head = SkinManager.GetSkin(currentSelectedSkin).HeadTexture;
                     preview = SkinManager.GetSkin(currentSelectedSkin).PreviewTexture;
                     break;
                 case ArmoryOptions.EXIT:
                     head = SkinManager.ValidateSkin(Save.CurrentOptions.skin).HeadTexture;
                     preview = SkinManager.ValidateSkin(Save.CurrentOptions.skin).PreviewTexture;
                     break;
             }
        }
        private void verifyOptionSelection()
        {
            if (Controller.IsSelectPressed())
            {
                switch (currentArmoryOption)
                {
                    case ArmoryOptions.SKINS_SELECTION:
                        // A skin the player can't use plays Cancel and leaves the mark unchanged.
                        if (SkinManager.PlayerCanUseSkin(SkinManager.GetSkin(currentSkin)))
                        {
                            currentSelectedSkin = currentSkin;
                            SoundManager.PlaySound("Confirm 2", false, ChannelGroupManager.GlobalSound).setVolume(.7f);
                        }
                        else
                            SoundManager.PlaySound("Cancel", false, ChannelGroupManager.GlobalSound).setVolume(.55f);
                        break;
                    case ArmoryOptions.SAVE:
                        // The order is: store the marked skin in the options, apply it as the
                        // current skin, call SaveOptions, then switch back to the main menu.
                        Save.CurrentOptions.skin = SkinManager.GetSkin(currentSelectedSkin);
                        SkinManager.SetCurrentSkin(Save.CurrentOptions.skin);
                        Save.SaveOptions();
                        Menu.SetSubMenu(Menu.SubMenu.MainMenu);
                        SoundManager.PlaySound("Confirm 2", false, ChannelGroupManager.GlobalSound).setVolume(.7f);
                        break;
                    case ArmoryOptions.EXIT:
                        // Leaving this way drops currentSelectedSkin, and the options skin stays
                        // as it was.
                        Menu.SetSubMenu(Menu.SubMenu.MainMenu);
                        SoundManager.PlaySound("Cancel", false, ChannelGroupManager.GlobalSound).setVolume(.55f);
                        break;
                }
            }
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            // Everything is drawn into rt, which is first cleared to transparent.
            HeroGame.Self.GraphicsDevice.SetRenderTarget(rt);
            HeroGame.Self.GraphicsDevice.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);
            spriteBatch.Draw(bg, Vector2.Zero, Color.White);
            spriteBatch.Draw(arrow, new Vector2(549, 81), Color.White);
            spriteBatch.Draw(arrow, new Vector2(549, 232), null, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.FlipVertically, 0);

            // Nine rows from currentSkin-4 to currentSkin+4, each 15 px apart, with the browsed
            // skin at y 156. The rows run from y 96 to 216, between the arrows at 81 and 232.
            for (int i = currentSkin - 4 ; i < currentSkin + 5; i++)
            {
                // Rows are compared after looping, so a marked skin reached by wrapping past the
                // list end is still highlighted. With fewer than nine skins, one skin can fill
                // several rows and be highlighted more than once.
                if (ExtensionMethods.Loop(i, SkinManager.Count-1) == currentSelectedSkin)
                {
                    selection.Position = new Vector2(553, 156 + ((i - currentSkin) * 15));
                    selection.Draw(spriteBatch);
                }
                float alpha = 1;
                Skin skin = SkinManager.GetSkin(i);
                // Skins the player can't use are drawn at half alpha, which matches the Cancel
                // sound they play on select.
                if (!SkinManager.PlayerCanUseSkin(skin))
                    alpha = 0.5f;
                _font.DrawText(spriteBatch, new Vector2(553, 156 + ((i - currentSkin) * 15)), skin.GetName(), new Color(80, 67, 51) * alpha, BmFont.FontRenderer.TextAlignment.Center, 0);
            }
            sword.Draw(spriteBatch,swordPosition + swordOffset);
            buttons.Draw(spriteBatch);

            // Chosen here rather than in Update, so the images follow the focus of the current
            // frame.
            verifyPreviewTexture();

            spriteBatch.Draw(head, new Vector2(272, 74), Color.White);
            // The preview's origin is its bottom edge, so its feet rest at y 248 whatever its
            // height.
            spriteBatch.Draw(preview, new Vector2(272, 248), null, Color.White, 0, new Vector2(0, preview.Height), 1.0f, SpriteEffects.None, 0);

            spriteBatch.End();
        }
        /// <summary>
        /// Nothing is released when the submenu ends.
        /// </summary>
        public override void Terminate()
        {
        }
    }
}
