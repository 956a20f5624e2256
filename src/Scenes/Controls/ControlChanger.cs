/*
 * Shows one rebindable command as a row holding its label, the bound keyboard key's name and a
 * gamepad button icon, and lets the player capture a new input for either column. Update is a
 * two-state machine. While browsing, left or right toggles the column and select starts capture.
 * While capturing, the first newly pressed key or gamepad input is written into the shared
 * InGameControlls.actions table and the row's visuals are rebuilt from it.
 * InGameControlls.changingACommand stays raised for the whole capture, and Draw blinks the column
 * being changed using a frame counter.
 */
using BmFont;
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.IO;
using System.Linq;

namespace MelneTia.Scenes.Controls
{
    class ControlChanger : OptionClass
    {
        /// <summary>
        /// Each row builds its own font renderer from the 8-pixel bitmap font files in the
        /// constructor.
        /// </summary>
        private FontRenderer _font;
        /// <summary>
        /// Text color for the label and key name, multiplied by the fade alpha when drawn.
        /// </summary>
        private Color _cor;
        private String _commandStringIndex;
        /// <summary>
        /// Row origin in whole pixels; the key name is centered 100 pixels right of it and the
        /// gamepad icon sits 170 pixels right.
        /// </summary>
        private Vector2 _pos;
        private Object2D _btXbox;

        /// <summary>
        /// Second icon created only for stick directions, showing the direction; it stays null for
        /// other inputs, and Draw checks for that.
        /// </summary>
        private Object2D _complementaryButton;
        private string _keyName;
        /// <summary>
        /// True picks the keyboard column, false the gamepad column; it decides where the highlight
        /// goes and which device a capture listens to.
        /// </summary>
        public bool SelectedFirst = true;
        /// <summary>
        /// Raised by the select press that starts a capture, lowered once an input is assigned or,
        /// in the gamepad column, back is pressed.
        /// </summary>
        private bool _changingInput;
        public bool IsSelected;
        private MelneTia.Core.KeyAction.Command GameCommand;
        public int CounterChangingEffect;
        /// <summary>
        /// Set when capture starts so the next Update returns at once, leaving one frame before any
        /// input is read.
        /// </summary>
        public bool IgnoreFirtFrame;

        /// <summary>
        /// Highlight sprite drawn behind the chosen column, only while this row is the selected
        /// option.
        /// </summary>
        private Object2D _borro;

        /// <summary>
        /// The base gets a null texture because this row draws its own text and icons. Icons and
        /// key name are loaded from the current bindings during construction.
        /// </summary>
        public ControlChanger(Vector2 position, string commandStringIndex, MelneTia.Core.KeyAction.Command gameCommand, bool movementButton = false
            ) : base(null)
        {
            this._font = new FontRenderer(FontLoader.Load(new StreamReader("Content/Fonts/c64_8.fnt").BaseStream), Loader.LoadTexture("Fonts/c64_8_0", Loader.ContentGroup.LEVEL));
            this._cor = new Color(67, 34, 35);
            // Going through a Point truncates to whole pixels, so (10.7, 5.2) becomes (10, 5).
            this._pos = position.ToPoint().ToVector2();
            this._commandStringIndex = commandStringIndex;
            // The selection marker sits 8 pixels left of and 4 pixels below the row origin.
            this.SelectionPosition = this._pos + new Vector2(-8, 4);

            LoadInputAssets(gameCommand);
            this.GameCommand = gameCommand;
            this.movementButton = movementButton;

            _borro = new Object2D(Loader.LoadTexture("Menu/Controles/borro", Loader.ContentGroup.LEVEL));
        }

        /// <summary>
        /// Returns the gamepad action of the first entry whose gamepad action carries this command;
        /// First throws if no entry matches.
        /// </summary>
        public static GamePadAction GetGamePadAction(KeyAction.Command command)
        {
            return InGameControlls.actions.Where(action => action.Value.gamePadAction.command == command).First().Value.gamePadAction;
        }

        /// <summary>
        /// Matches on the gamepad action's command, as GetGamePadAction does, and returns the
        /// keyboard action of that same entry.
        /// </summary>
        public static KeyAction GetKeyboardAction(KeyAction.Command command)
        {
            return InGameControlls.actions.Where(action => action.Value.gamePadAction.command == command).First().Value.keyAction;
        }

        /// <summary>
        /// Maps the command's current gamepad input to an icon name under Menu/xbox, and caches the
        /// keyboard key's enum name for drawing. Inputs with no case, such as NONE, keep the
        /// default icon "a".
        /// </summary>
        private void LoadInputAssets(KeyAction.Command gameCommand)
        {
            string command = "a";
            string complementaryCommand = "";
            switch (GetGamePadAction(gameCommand).assignedInput)
            {
                case GamePadAction.GamePadInputs.A:
                    command = "a";
                    break;

                case GamePadAction.GamePadInputs.B:
                    command = "b";
                    break;

                case GamePadAction.GamePadInputs.X:
                    command = "x";
                    break;

                case GamePadAction.GamePadInputs.Y:
                    command = "y";
                    break;

                case GamePadAction.GamePadInputs.SHOULDER_LEFT:
                    command = "lbumper";
                    break;

                case GamePadAction.GamePadInputs.SHOULDER_RIGHT:
                    command = "rbumper";
                    break;

                case GamePadAction.GamePadInputs.TRIGGER_LEFT:
                    command = "ltrigger";
                    break;

                case GamePadAction.GamePadInputs.TRIGGER_RIGHT:
                    command = "rtrigger";
                    break;

                case GamePadAction.GamePadInputs.DPAD_UP:
                    command = "dup";
                    break;

                case GamePadAction.GamePadInputs.DPAD_DOWN:
                    command = "ddown";
                    break;

                case GamePadAction.GamePadInputs.DPAD_LEFT:
                    command = "dleft";
                    break;

                case GamePadAction.GamePadInputs.DPAD_RIGHT:
                    command = "dright";
                    break;

                case GamePadAction.GamePadInputs.LEFT_STICK_BUTTON:
                    command = "lstick";
                    break;

                // Stick directions use the stick icon plus a d-pad arrow icon that shows the
                // direction.
                case GamePadAction.GamePadInputs.LEFT_STICK_UP:
                    command = "lstick";
                    complementaryCommand = "dup";
                    break;

                case GamePadAction.GamePadInputs.LEFT_STICK_DOWN:
                    command = "lstick";
                    complementaryCommand = "ddown";
                    break;

                case GamePadAction.GamePadInputs.LEFT_STICK_LEFT:
                    command = "lstick";
                    complementaryCommand = "dleft";
                    break;

                case GamePadAction.GamePadInputs.LEFT_STICK_RIGHT:
                    command = "lstick";
                    complementaryCommand = "dright";
                    break;

                case GamePadAction.GamePadInputs.RIGHT_STICK_BUTTON:
                    command = "rstick";
                    break;

                case GamePadAction.GamePadInputs.RIGHT_STICK_UP:
                    command = "rstick";
                    complementaryCommand = "dup";
                    break;

                case GamePadAction.GamePadInputs.RIGHT_STICK_DOWN:
                    command = "rstick";
                    complementaryCommand = "ddown";
                    break;

                case GamePadAction.GamePadInputs.RIGHT_STICK_LEFT:
                    command = "rstick";
                    complementaryCommand = "dleft";
                    break;

                case GamePadAction.GamePadInputs.RIGHT_STICK_RIGHT:
                    command = "rstick";
                    complementaryCommand = "dright";
                    break;

                case GamePadAction.GamePadInputs.START:
                    command = "start";
                    break;

                case GamePadAction.GamePadInputs.BACK:
                    command = "select";
                    break;
            }

            // The icon sits 170 pixels right of and 4 pixels below the row origin, the same offset
            // Draw uses for the gamepad column's highlight.
            _btXbox = new Object2D(Loader.LoadTexture("Menu/xbox/" + command, Loader.ContentGroup.LEVEL));
            _btXbox.Position = this._pos;
            _btXbox.Position.X += 170;
            _btXbox.Position.Y += 4;

            // With a direction icon the pair is spread around that spot: for a row at x = 0, the
            // stick icon moves to x = 162 and the arrow lands at x = 178.
            if (complementaryCommand != "")
            {
                _btXbox.Position.X -= 8;
                _complementaryButton = new Object2D(Loader.LoadTexture("Menu/xbox/" + complementaryCommand, Loader.ContentGroup.LEVEL));
                _complementaryButton.Position = _btXbox.Position;
                _complementaryButton.Position.X += 16;
            }

            // Enum.GetName gives the Keys member name, such as "Space", which Draw shows in the
            // keyboard column.
            this._keyName = Enum.GetName(typeof(Keys), GetKeyboardAction(gameCommand).assignedKey);
        }

        public override void OnSelect()
        {
            IsSelected = true;
        }

        public override void OnDeselect()
        {
            IsSelected = false;
        }

        public override void Update(GameTime gameTime)
        {
            if (!_changingInput)
            {
                // Left and right both just toggle, because there are only two columns.
                if (Controller.KeyPressed(KeyAction.Command.LEFT))
                {
                    SelectedFirst = !SelectedFirst;
                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                }
                else if (Controller.KeyPressed(KeyAction.Command.RIGHT))
                {
                    SelectedFirst = !SelectedFirst;
                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                }
                else if (Controller.IsSelectPressed())
                {
                    // Starting the counter at 0 puts the blink in its hidden phase first.
                    _changingInput = true;
                    CounterChangingEffect = 0;
                    InGameControlls.changingACommand = true;
                    IgnoreFirtFrame = true;

                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                }
            }
            else
            {
                // This early return also skips base.Update for that frame.
                if (IgnoreFirtFrame)
                {
                    IgnoreFirtFrame = false;
                    return;
                }

                CounterChangingEffect++;
                // ExtensionMethods.Loop keeps the counter within a cycle of 90. Draw hides the
                // column being changed while the counter is at or below 45, so that column blinks.
                CounterChangingEffect = ExtensionMethods.Loop(CounterChangingEffect, 90);
                if (SelectedFirst)  //keyboard
                {
                    // Comparing against the previous frame means only a key that went down this
                    // frame is taken. A key already held when capture began is ignored until it is
                    // released and pressed again.
                    Keys[] previousKeys = Controller.previousKeyboardState.GetPressedKeys();
                    Keys[] pressedKeys = Controller.currentKeyboardState.GetPressedKeys();
                    foreach (Keys key in pressedKeys)
                    {
                        // Enter and Escape are skipped, so they can't be bound here. This branch
                        // has no cancel check, so it waits until some other key is pressed.
                        if (key == Keys.Enter || key == Keys.Escape) continue;
                        if (!previousKeys.Contains(key))
                        {
                            // Only the first new key found is bound, since the loop breaks right
                            // after assigning it.
                            setGameCommandKeybordKey(GameCommand, key);
                            // Rebuilds the icon and key name from the updated table so the next
                            // Draw shows the new binding.
                            LoadInputAssets(this.GameCommand);
                            InGameControlls.changingACommand = false;
                            _changingInput = false;
                            SoundManager.PlaySound("Confirm 2", false, ChannelGroupManager.GlobalSound).setVolume(0.7f);
                            break;
                        }
                    }
                }
                else
                {
                    // The constructor's movementButton flag is forwarded here; a result of NONE
                    // assigns nothing this frame.
                    var pressed = Controller.GetGamePadPressed(movementButton);
                    // BACK is refused as a binding because the back press is what cancels the
                    // gamepad capture below.
                    if (pressed != GamePadAction.GamePadInputs.NONE && pressed != GamePadAction.GamePadInputs.BACK)
                    {
                        setGameCommandGamepad(GameCommand, pressed);
                        LoadInputAssets(this.GameCommand);
                        InGameControlls.changingACommand = false;
                        _changingInput = false;
                        SoundManager.PlaySound("Cancel", false, ChannelGroupManager.GlobalSound).setVolume(0.55f);
                    }

                    // Back ends the capture without changing the binding; in the gamepad column
                    // this is the only way out other than binding an input.
                    if (Controller.IsBackPressed())
                    {
                        _changingInput = false;
                        InGameControlls.changingACommand = false;
                        SoundManager.PlaySound("Cancel", false, ChannelGroupManager.GlobalSound).setVolume(0.55f);
                    }
                }
            }
            base.Update(gameTime);
        }

        private bool movementButton;

        /// <summary>
        /// The highlight sits behind the key name at x + 100 for the keyboard column, or behind the
        /// icon at x + 170 for the gamepad column, at 70% of the fade alpha.
        /// </summary>
        public override void Draw(SpriteBatch sb, float alpha)
        {
            if (IsSelected)
            {
                if (SelectedFirst)
                {
                    _borro.Position = this._pos + new Vector2(100, 4);
                }
                else
                {
                    _borro.Position = this._pos + new Vector2(170, 4);
                }
                _borro.alpha = alpha * 0.7f;
                _borro.Draw(sb);
            }
            _font.DrawText(sb, this._pos, this.OptionDisplayText, _cor * alpha, FontRenderer.TextAlignment.Left, 0);

            // The key name is drawn steadily unless the keyboard column is being captured; then it
            // shows only while CounterChangingEffect is above 45.
            if (!_changingInput || (_changingInput && !SelectedFirst))
            {
                _font.DrawText(sb, this._pos + new Vector2(100, 0f), this._keyName, _cor * alpha, FontRenderer.TextAlignment.Center, 0);
            }
            else
            {
                if (CounterChangingEffect > 45)
                    _font.DrawText(sb, this._pos + new Vector2(100, 0f), this._keyName, _cor * alpha, FontRenderer.TextAlignment.Center, 0);
            }
            // The gamepad icons follow the same rule for the gamepad column, and the direction
            // icon is drawn only when LoadInputAssets created one.
            if (!_changingInput || (_changingInput && SelectedFirst))
            {
                this._btXbox.alpha = alpha;
                this._btXbox.Draw(sb);

                if (this._complementaryButton != null)
                {
                    this._complementaryButton.alpha = alpha;
                    this._complementaryButton.Draw(sb);
                }
            }
            else
            {
                if (CounterChangingEffect > 45)
                {
                    this._btXbox.alpha = alpha;
                    this._btXbox.Draw(sb);

                    if (this._complementaryButton != null)
                    {
                        this._complementaryButton.alpha = alpha;
                        this._complementaryButton.Draw(sb);
                    }
                }
            }
        }

        /// <summary>
        /// Writes straight into the shared bindings table keyed by command, so every reader of
        /// InGameControlls.actions sees the change. It does not refresh this row's visuals; Update
        /// calls LoadInputAssets afterwards for that.
        /// </summary>
        public static void setGameCommandKeybordKey(KeyAction.Command command, Keys key)
        {
            InGameControlls.actions[command].keyAction.assignedKey = key;
        }

        /// <summary>
        /// Gamepad counterpart of setGameCommandKeybordKey, with the same lookup by command.
        /// </summary>
        public static void setGameCommandGamepad(KeyAction.Command command, GamePadAction.GamePadInputs input)
        {
            InGameControlls.actions[command].gamePadAction.assignedInput = input;
        }

        #region implemented abstract members of OptionClass

        /// <summary>
        /// Looks up the label in the HUD strings using the command string index given to the
        /// constructor, and writes the result to the trace log.
        /// </summary>
        public override void UpdateDisplayText()
        {
            OptionDisplayText = LanguageManager.GetHUDString(GetStringIndex());
            System.Diagnostics.Trace.WriteLine("Set ControlChanger OptionDisplayText to [" + OptionDisplayText + "], the The IndexString was: " + GetStringIndex());
        }

        public override string GetStringIndex()
        {
            return _commandStringIndex;
        }
        #endregion
    }
}
