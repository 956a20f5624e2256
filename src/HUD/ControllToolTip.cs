/*
 * Shows a fading panel of menu controls: a left cap, a stretched middle and a right cap behind a
 * row of labels, input glyphs and spacers. InitializeButtons builds the row for the current input
 * type and sizes the middle to the row's summed width. Update eases the fade and rebuilds the row
 * when the input type changes. Draw recenters the panel on its anchor each frame. Show, Hide,
 * Update and Draw do nothing until Initialize has run.
 */
using System.Collections.Generic;
using BmFont;
using MelneTia.Core;
using MelneTia.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.HUD
{
    public static class ControllToolTip
    {
        static Object2D le;
        static Object2D re;
        static Object2D md;

        static BmFont.FontRenderer font;

        /// <summary>
        /// Eased toward 1.1 or -0.1 rather than 1 or 0, so it actually crosses those values in a
        /// finite number of frames; the panel boxes use half of it.
        /// </summary>
        static float globalAlpha;

        static bool IsShowing;
        static bool initialized;

        static Vector2 position;

        static List<ToolTipItem> ttitems;

        //checks for input change
        static Controller.InputType storedInputType;


        /// <summary>
        /// Later calls return at once, so the anchor, font and textures are set up only the first
        /// time.
        /// </summary>
        public static void Initialize() {
            if (initialized)
                return;

            Vector2 _mpos = new Vector2(426, 325);

            le = new Object2D(Loader.LoadTexture("Hud/ControllToolTip/tt_caixa_l", Loader.ContentGroup.HUD));
            le.setOrigin(0, 0);

            re = new Object2D(Loader.LoadTexture("Hud/ControllToolTip/tt_caixa_r", Loader.ContentGroup.HUD));
            re.setOrigin(0, 0);

            md = new Object2D(Loader.LoadTexture("Hud/ControllToolTip/tt_caixa_mid", Loader.ContentGroup.HUD));
            md.setOrigin(0, 0);

            ttitems = new List<ToolTipItem>();

            font = new FontRenderer(FontLoader.Load(new System.IO.StreamReader("Content/Fonts/c64_8.fnt").BaseStream), Loader.LoadTexture("Fonts/c64_8_0",Loader.ContentGroup.HUD));

            globalAlpha = 0f;
            position = _mpos;

            InitializeButtons(_mpos);

            initialized = true;
        }

        public static void ReInitializeButtons() {
            InitializeButtons(position);
            
        }

        /// <summary>
        /// The row is rebuilt from scratch. Item offsets are measured from the left cap's left
        /// edge, and the leading spacer (cap width minus 5) plus the 3-pixel spacer starts the
        /// first label at the cap's width minus 2.
        /// </summary>
        private static void InitializeButtons(Vector2 position) {
            ttitems = new List<ToolTipItem>();

            le.Position = position;

            md.Position = le.Position + new Vector2(le.Width, 0);

            

            //right spacer
            ttitems.Add(new SpacingRenderingHelper((int)le.Width-5));

            ttitems.Add(new SpacingRenderingHelper(3));
            //select
            ttitems.Add(new TextRenderer(LanguageManager.GetHUDString("tooltip_select") + ": "));
            ttitems.Add(new SpacingRenderingHelper(9));
            // With a keyboard, 9 extra pixels go before the arrows and the confirm label is pulled
            // back 10; confirm and back also map to ATTACK and DASH instead of JUMP and
            // USE_POTION.
            if (Controller.currentInput == Controller.InputType.KEYBOARD)
                ttitems.Add(new SpacingRenderingHelper(9));

            //up
            ttitems.Add(new InputRenderer(KeyAction.Command.UP));
            ttitems.Add(new SpacingRenderingHelper(2));
            //down
            ttitems.Add(new InputRenderer(KeyAction.Command.DOWN));
            ttitems.Add(new SpacingRenderingHelper(2));
            //left
            ttitems.Add(new InputRenderer(KeyAction.Command.LEFT));
            ttitems.Add(new SpacingRenderingHelper(2));
            //right
            ttitems.Add(new InputRenderer(KeyAction.Command.RIGHT));
            ttitems.Add(new SpacingRenderingHelper(15));

            //confirm
            if (Controller.currentInput == Controller.InputType.KEYBOARD)
                ttitems.Add(new SpacingRenderingHelper(-10));
            
            ttitems.Add(new TextRenderer(LanguageManager.GetHUDString("tooltip_confirm") + ": "));
            ttitems.Add(new SpacingRenderingHelper(2));
            ttitems.Add(new InputRenderer(Controller.currentInput == Controller.InputType.KEYBOARD ? KeyAction.Command.ATTACK : KeyAction.Command.JUMP));
            ttitems.Add(new SpacingRenderingHelper(20));
            //cancel
            ttitems.Add(new TextRenderer(LanguageManager.GetHUDString("tooltip_back") + ": "));
            ttitems.Add(new SpacingRenderingHelper(2));
            ttitems.Add(new InputRenderer(Controller.currentInput == Controller.InputType.KEYBOARD ? KeyAction.Command.DASH : KeyAction.Command.USE_POTION));
            ttitems.Add(new SpacingRenderingHelper(-10));

            int xpos = 0;
            foreach (ToolTipItem item in ttitems)
            {
                xpos += item.GetWidth();
            }

            // Negative spacers count toward this sum and shrink the middle strip.
            md.Width = xpos;
            re.Position = md.Position + new Vector2(md.Width, 0);

        }

        public static void Show() {
            if (!initialized)
                return;

            IsShowing = true;
        }

        public static void Hide() {
            if (!initialized)
                return;

            IsShowing = false;
        }

        public static void Update() {
            if (!initialized)
                return;

            if (IsShowing) {
                // Starting from 0, the first step gives 0.066 and the next 0.128, each step
                // closing 6 percent of the remaining gap.
                globalAlpha = MathHelper.Lerp(globalAlpha, 1.1f, 0.06f);
            }
            else {
                globalAlpha = MathHelper.Lerp(globalAlpha, -0.1f, 0.06f);
            }

            le.alpha = 0.5f * globalAlpha;
            re.alpha = 0.5f * globalAlpha;
            md.alpha = 0.5f * globalAlpha;

            // storedInputType starts at the enum's default value, so the first Update rebuilds the
            // row if the current input differs from that default.
            if (Controller.currentInput != storedInputType)
            {
                InitializeButtons(position);
            }

            storedInputType = Controller.currentInput;
        }

        public static void Draw(SpriteBatch spriteBatch) {
            //center buttons
            if(HeroGame.HideHUD)
                return;

            if (!initialized)
                return;

            if (globalAlpha <= 0f)
                return;

            // The total is the right cap plus the row, and the row already covers the left cap
            // through its leading spacer. The left cap then goes half that total left of the
            // anchor, which centers the panel on it.
            int xpos = (int)re.Width;
            foreach (ToolTipItem item in ttitems) {
                xpos += item.GetWidth();
            }

            le.Position = position + new Vector2(-xpos / 2f, 0);
            md.Position = le.Position + new Vector2(le.Width,0);
            re.Position = md.Position + new Vector2(md.Width,0);

            le.Draw(spriteBatch);
            re.Draw(spriteBatch);
            md.Draw(spriteBatch);



            xpos = 0;
            foreach (ToolTipItem item in ttitems) {
                // Text sits 9 pixels below the glyph row's top; spacers draw nothing and only
                // advance xpos.
                if(item is TextRenderer)
                    (item as TextRenderer).Draw(spriteBatch, globalAlpha, le.Position + new Vector2(xpos, 9));
                if(item is InputRenderer)
                    (item as InputRenderer).Draw(spriteBatch, globalAlpha, le.Position + new Vector2(xpos, 0));
                xpos += item.GetWidth();
            }
        }

    }
}
