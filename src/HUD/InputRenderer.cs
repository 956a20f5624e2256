/*
 * Builds the on-screen glyph for whichever input is bound to a game command, for use inside
 * tooltips. The constructor picks a layout for the current input device: either one or two gamepad
 * button images, or a keyboard keycap made of two end pieces around a middle piece stretched to
 * fit the key name. Object positions and the width in pc are fixed at that point, and inputType
 * records which layout was built. Draw and GetWidth therefore keep describing that device even if
 * the current input later changes.
 */
using System;
using System.Collections.Generic;
using BmFont;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Core;
using static MelneTia.Core.Controller;

namespace MelneTia.HUD
{
    public class InputRenderer : ToolTipItem
    {
        private List<Object2D> objectList;
        private FontRenderer font;
        private string keyName;
        public InputType inputType;

        /// <summary>
        /// gameCommand is resolved through Controller only here, so a later rebinding needs a new
        /// instance.
        /// </summary>
        public InputRenderer(KeyAction.Command gameCommand)
            : base()
        {
            objectList = new List<Object2D>();
            // Each instance loads its own copy of the c64_8 font, which is needed to measure and
            // draw key names.
            font = new FontRenderer(FontLoader.Load(new System.IO.StreamReader("Content/Fonts/c64_8.fnt").BaseStream), Loader.LoadTexture("Fonts/c64_8_0", Loader.ContentGroup.HUD));
            loadInputAssets(gameCommand);
        }
        private void loadInputAssets(KeyAction.Command gameCommand)
        {
            if (Controller.currentInput == InputType.CONTROLLER)
            {
                // The defaults stay at "a" with no second image, so an unmatched binding shows the
                // A button.
                string gamepadName = "a";
                string additional = "";
                var gpad = Controller.GetGamePadAction(gameCommand).assignedInput;
                switch (gpad)
                {
                    case GamePadAction.GamePadInputs.A:
                        gamepadName = "a";
                        break;
                    case GamePadAction.GamePadInputs.B:
                        gamepadName = "b";
                        break;
                    case GamePadAction.GamePadInputs.X:
                        gamepadName = "x";
                        break;
                    case GamePadAction.GamePadInputs.Y:
                        gamepadName = "y";
                        break;
                    case GamePadAction.GamePadInputs.SHOULDER_LEFT:
                        gamepadName = "lbumper";
                        break;
                    case GamePadAction.GamePadInputs.SHOULDER_RIGHT:
                        gamepadName = "rbumper";
                        break;
                    case GamePadAction.GamePadInputs.TRIGGER_LEFT:
                        gamepadName = "ltrigger";
                        break;
                    case GamePadAction.GamePadInputs.TRIGGER_RIGHT:
                        gamepadName = "rtrigger";
                        break;
                    case GamePadAction.GamePadInputs.DPAD_UP:
                        gamepadName = "dup";
                        break;
                    case GamePadAction.GamePadInputs.DPAD_DOWN:
                        gamepadName = "ddown";
                        break;
                    case GamePadAction.GamePadInputs.DPAD_LEFT:
                        gamepadName = "dleft";
                        break;
                    case GamePadAction.GamePadInputs.DPAD_RIGHT:
                        gamepadName = "dright";
                        break;
                    case GamePadAction.GamePadInputs.LEFT_STICK_BUTTON:
                        gamepadName = "lstick";
                        break;
                    // Stick directions pair the stick image with a direction arrow drawn beside
                    // it.
                    case GamePadAction.GamePadInputs.LEFT_STICK_UP:
                        gamepadName = "lstick";
                        additional = "dup";
                        break;
                    case GamePadAction.GamePadInputs.LEFT_STICK_DOWN:
                        gamepadName = "lstick";
                        additional = "ddown";
                        break;
                    case GamePadAction.GamePadInputs.LEFT_STICK_LEFT:
                        gamepadName = "lstick";
                        additional = "dleft";
                        break;
                    case GamePadAction.GamePadInputs.LEFT_STICK_RIGHT:
                        gamepadName = "lstick";
                        additional = "dright";
                        break;
                    case GamePadAction.GamePadInputs.RIGHT_STICK_BUTTON:
                        gamepadName = "rstick";
                        break;
                    case GamePadAction.GamePadInputs.RIGHT_STICK_UP:
                        gamepadName = "rstick";
                        additional = "dup";
                        break;
                    case GamePadAction.GamePadInputs.RIGHT_STICK_DOWN:
                        gamepadName = "rstick";
                        additional = "ddown";
                        break;
                    case GamePadAction.GamePadInputs.RIGHT_STICK_LEFT:
                        gamepadName = "rstick";
                        additional = "dleft";
                        break;
                    case GamePadAction.GamePadInputs.RIGHT_STICK_RIGHT:
                        gamepadName = "rstick";
                        additional = "dright";
                        break;
                    case GamePadAction.GamePadInputs.START:
                        gamepadName = "start";
                        break;
                    case GamePadAction.GamePadInputs.BACK:
                        gamepadName = "select";
                        break;
                    default:
                        break;
                }
                string path = "Menu/xbox/";
                Object2D gamepadObj = new Object2D(Loader.LoadTexture(path + gamepadName, Loader.ContentGroup.HUD));
                gamepadObj.Position = Vector2.Zero;
                gamepadObj.setOrigin(0, 0);
                // The origin is top-left and icons sit 7 pixels down, matching the keycap's
                // vertical offset.
                gamepadObj.Position.Y += 7;
                objectList.Add(gamepadObj);
                this.pc = (int)(gamepadObj.Width);
                if (!String.IsNullOrEmpty(additional))
                {
                    // With a second image, the first moves 8 pixels left and the arrow overlaps it
                    // by 4 and sits 1 higher. Two 16-pixel images put the arrow at x 4 and give pc
                    // = 16 + 12 = 28.
                    gamepadObj.Position.X -= 8;
                    Object2D gamepadObj2 = new Object2D(Loader.LoadTexture(path + additional, Loader.ContentGroup.HUD));
                    gamepadObj2.Position = gamepadObj.Position;
                    gamepadObj2.Position.X += gamepadObj.Width - 4;
                    gamepadObj2.Position.Y -= 1;
                    gamepadObj2.setOrigin(0, 0);
                    objectList.Add(gamepadObj2);
                    this.pc += (int)gamepadObj2.Width - 4;
                }
            }
            else
            {
                // Only this branch sets keyName, which Draw checks before printing text.
                keyName = Enum.GetName(typeof(Keys), Controller.GetKeyboardAction(gameCommand).assignedKey);
                // key is placed first, key3 after it and key2 last, so key3 is the piece whose
                // width is set to fit the text.
                Object2D key = new Object2D(Loader.LoadTexture("Hud/ControllToolTip/canto_e", Loader.ContentGroup.HUD));
                Object2D key2 = new Object2D(Loader.LoadTexture("Hud/ControllToolTip/canto_d", Loader.ContentGroup.HUD));
                Object2D key3 = new Object2D(Loader.LoadTexture("Hud/ControllToolTip/meio", Loader.ContentGroup.HUD));
                key.setOrigin(0, 0);
                key2.setOrigin(0, 0);
                key3.setOrigin(0, 0);
                // The middle width is the floored text width plus 4, with 4 more for LeftShift.
                int width = (int)Math.Floor(font.MeasureString(keyName));
                width += 4;
                if (keyName == "LeftShift")
                    width += 4;
                // The left piece starts one piece width in, not at 0. With 3-pixel end pieces and
                // 40-pixel text, the pieces start at 3, 6 and 50, and pc is 3 + 44 + 3 = 50, which
                // excludes that leading gap.
                key.Position = (Vector2.Zero + new Vector2(key.Width,7));
                key3.Position = key.Position + new Vector2(key.Width, 0);
                // key2 is placed from key3's Width after it is set, so this assignment must come
                // first.
                key3.Width = width;
                key2.Position = key3.Position + new Vector2(key3.Width, 0);
                pc = (int)Math.Floor(key.Width + key3.Width + key2.Width);

                // Add order matters: Draw reads objectList[1] as the middle piece when placing the
                // key name.
                objectList.Add(key);
                objectList.Add(key3);
                objectList.Add(key2);
            }
            inputType = Controller.currentInput;
        }
        public void Draw(SpriteBatch spriteBatch, float alpha, Vector2 position)
        {
            foreach(Object2D obj in objectList)
            {
                // Alpha and offset are written onto the stored objects on every call, so one
                // instance can be drawn at a different place each frame; controller icons get 4
                // extra pixels to the right.
                obj.alpha = alpha;
                obj.drawOffset = position;
                if(inputType == InputType.CONTROLLER)
                {
                    obj.drawOffset.X += 4;
                }
                obj.Draw(spriteBatch);
            }
            if(keyName != null)
            {
                if(inputType == InputType.KEYBOARD)
                    font.DrawText(spriteBatch, objectList[1].Position + new Vector2(0, 3) + position, keyName, Color.Black * alpha, FontRenderer.TextAlignment.Left, 0);
            }
        }

        public override int GetWidth()
        {
            // pc is the width computed at construction for the chosen layout.
            return (int)pc;
        }
    }
}
