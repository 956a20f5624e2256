/*
 * Binds one game command to one gamepad control and reports three things about that control from
 * the static gamepad snapshots held by Controller: whether it is held now, whether it just went
 * down, and whether it just came up. Digital buttons are read from their ButtonState, while
 * triggers and thumbstick directions count as held past a fixed 0.3 magnitude. The edge checks
 * compare currentGamepad with previousGamepad, so their answers depend on previousGamepad holding
 * the snapshot taken before currentGamepad.
 */
using Microsoft.Xna.Framework.Input;

namespace MelneTia.Core
{
    /// <summary>
    /// The query methods are virtual, so a subclass can change how a binding is read while keeping
    /// the command and assignedInput fields.
    /// </summary>
    public class GamePadAction
    {
        /// <summary>
        /// Leaves command and assignedInput at their zero values, UP and A, so an action built this
        /// way reads the A button until a field is set; NONE has to be assigned explicitly for an
        /// action that reads nothing.
        /// </summary>
        public GamePadAction(){}

        /// <summary>
        /// Uses the Command enum from KeyAction, so keyboard and gamepad bindings name the same set
        /// of game commands.
        /// </summary>
        public GamePadAction(KeyAction.Command command, GamePadInputs input)
        {
            this.command = command;
            this.assignedInput = input;
        }

        /// <summary>
        /// None of IsDown, Pressed or Released reads this field; it only labels which command the
        /// binding belongs to.
        /// </summary>
        public KeyAction.Command command;
        
        /// <summary>
        /// Selects the switch branch in each query method, and nothing is cached, so changing it
        /// rebinds the action on the very next call.
        /// </summary>
        public GamePadInputs assignedInput;

        /// <summary>
        /// Each member names one button, one analog trigger or one direction of a thumbstick, so
        /// each stick gives four separate direction bindings plus its click.
        /// </summary>
        public enum GamePadInputs
        {
            A,
            B,
            X,
            Y,
            SHOULDER_LEFT,
            SHOULDER_RIGHT,
            TRIGGER_LEFT,
            TRIGGER_RIGHT,
            DPAD_UP,
            DPAD_DOWN,
            DPAD_LEFT,
            DPAD_RIGHT,
            LEFT_STICK_BUTTON,
            LEFT_STICK_UP,
            LEFT_STICK_DOWN,
            LEFT_STICK_LEFT,
            LEFT_STICK_RIGHT,
            RIGHT_STICK_BUTTON,
            RIGHT_STICK_UP,
            RIGHT_STICK_DOWN,
            RIGHT_STICK_LEFT,
            RIGHT_STICK_RIGHT,
            START,
            BACK,
            /// <summary>
            /// Matches no case in the query methods and falls to their default branches, so an
            /// action bound to it is never down, pressed or released.
            /// </summary>
            NONE
        }

        /// <summary>
        /// Level check: true for as long as the control is held in currentGamepad, whatever
        /// previousGamepad says.
        /// </summary>
        public virtual bool IsDown()
        {
            switch(this.assignedInput)
            {
                case GamePadInputs.A:
                    return Controller.currentGamepad.Buttons.A == ButtonState.Pressed;
                case GamePadInputs.B:
                    return Controller.currentGamepad.Buttons.B == ButtonState.Pressed;
                case GamePadInputs.X:
                    return Controller.currentGamepad.Buttons.X == ButtonState.Pressed;
                case GamePadInputs.Y:
                    return Controller.currentGamepad.Buttons.Y == ButtonState.Pressed;
                case GamePadInputs.SHOULDER_LEFT:
                    return Controller.currentGamepad.Buttons.LeftShoulder == ButtonState.Pressed;
                case GamePadInputs.SHOULDER_RIGHT:
                    return Controller.currentGamepad.Buttons.RightShoulder == ButtonState.Pressed;
                case GamePadInputs.LEFT_STICK_BUTTON:
                    return Controller.currentGamepad.Buttons.LeftStick == ButtonState.Pressed;
                case GamePadInputs.RIGHT_STICK_BUTTON:
                    return Controller.currentGamepad.Buttons.RightStick == ButtonState.Pressed;
                // Triggers give analog readings, and here they count as down only strictly above
                // 0.3; a trigger resting at exactly 0.3 is not down in this method.
                case GamePadInputs.TRIGGER_LEFT:
                    return Controller.currentGamepad.Triggers.Left > 0.3f;
                case GamePadInputs.TRIGGER_RIGHT:
                    return Controller.currentGamepad.Triggers.Right > 0.3f;
                case GamePadInputs.DPAD_UP:
                    return Controller.currentGamepad.DPad.Up == ButtonState.Pressed;
                case GamePadInputs.DPAD_DOWN:
                    return Controller.currentGamepad.DPad.Down == ButtonState.Pressed;
                case GamePadInputs.DPAD_LEFT:
                    return Controller.currentGamepad.DPad.Left == ButtonState.Pressed;
                case GamePadInputs.DPAD_RIGHT:
                    return Controller.currentGamepad.DPad.Right == ButtonState.Pressed;
                // Each stick direction tests one axis against 0.3, positive Y meaning up and
                // positive X meaning right; a diagonal such as (0.5, 0.5) satisfies both
                // LEFT_STICK_UP and LEFT_STICK_RIGHT at once, while (0.2, 0.9) satisfies only
                // LEFT_STICK_UP.
                case GamePadInputs.LEFT_STICK_UP:
                    return Controller.currentGamepad.ThumbSticks.Left.Y > 0.3f;
                case GamePadInputs.LEFT_STICK_DOWN:
                    return Controller.currentGamepad.ThumbSticks.Left.Y < -0.3f;
                case GamePadInputs.LEFT_STICK_LEFT:
                    return Controller.currentGamepad.ThumbSticks.Left.X < -0.3f;
                case GamePadInputs.LEFT_STICK_RIGHT:
                    return Controller.currentGamepad.ThumbSticks.Left.X > 0.3f;
                case GamePadInputs.RIGHT_STICK_UP:
                    return Controller.currentGamepad.ThumbSticks.Right.Y > 0.3f;
                case GamePadInputs.RIGHT_STICK_DOWN:
                    return Controller.currentGamepad.ThumbSticks.Right.Y < -0.3f;
                case GamePadInputs.RIGHT_STICK_LEFT:
                    return Controller.currentGamepad.ThumbSticks.Right.X < -0.3f;
                case GamePadInputs.RIGHT_STICK_RIGHT:
                    return Controller.currentGamepad.ThumbSticks.Right.X > 0.3f;
                case GamePadInputs.START:
                    return Controller.currentGamepad.Buttons.Start == ButtonState.Pressed;
                case GamePadInputs.BACK:
                    return Controller.currentGamepad.Buttons.Back == ButtonState.Pressed;
                // Reached for NONE and for any value cast into the enum that has no case.
                default:
                    return false;
            }

        }

        /// <summary>
        /// Edge check: true only on the snapshot where the control is held now but was not held in
        /// previousGamepad, so a held button reports true once and then false until it is let go
        /// and pressed again.
        /// </summary>
        public virtual bool Pressed()
        {
            switch(this.assignedInput)
            {
                // Each digital case tests the current state first and only then the previous one;
                // a button pressed in both snapshots returns false.
                case GamePadInputs.A:
                    if (Controller.currentGamepad.Buttons.A == ButtonState.Pressed)
                        return Controller.previousGamepad.Buttons.A == ButtonState.Released;
                    return false;
                case GamePadInputs.B:
                    if (Controller.currentGamepad.Buttons.B == ButtonState.Pressed)
                        return Controller.previousGamepad.Buttons.B == ButtonState.Released;
                    return false;
                case GamePadInputs.X:
                    if (Controller.currentGamepad.Buttons.X == ButtonState.Pressed)
                        return Controller.previousGamepad.Buttons.X == ButtonState.Released;
                    return false;
                case GamePadInputs.Y:
                    if (Controller.currentGamepad.Buttons.Y == ButtonState.Pressed)
                        return Controller.previousGamepad.Buttons.Y == ButtonState.Released;
                    return false;
                case GamePadInputs.SHOULDER_LEFT:
                    if (Controller.currentGamepad.Buttons.LeftShoulder == ButtonState.Pressed)
                        return Controller.previousGamepad.Buttons.LeftShoulder == ButtonState.Released;
                    return false;
                case GamePadInputs.SHOULDER_RIGHT:
                    if (Controller.currentGamepad.Buttons.RightShoulder == ButtonState.Pressed)
                        return Controller.previousGamepad.Buttons.RightShoulder == ButtonState.Released;
                    return false;
                case GamePadInputs.LEFT_STICK_BUTTON:
                    if (Controller.currentGamepad.Buttons.LeftStick == ButtonState.Pressed)
                        return Controller.previousGamepad.Buttons.LeftStick == ButtonState.Released;
                    return false;
                case GamePadInputs.RIGHT_STICK_BUTTON:
                    if (Controller.currentGamepad.Buttons.RightStick == ButtonState.Pressed)
                        return Controller.previousGamepad.Buttons.RightStick == ButtonState.Released;
                    return false;
                // Analog cases here treat 0.3 itself as held, so a trigger moving from 0.1 to 0.3
                // counts as pressed, while one moving from 0.3 to 0.5 does not because it was
                // already at the threshold.
                case GamePadInputs.TRIGGER_LEFT:
                    if (Controller.currentGamepad.Triggers.Left >= 0.3f)
                        return Controller.previousGamepad.Triggers.Left < 0.3f;
                    return false;
                case GamePadInputs.TRIGGER_RIGHT:
                    if (Controller.currentGamepad.Triggers.Right >= 0.3f)
                        return Controller.previousGamepad.Triggers.Right < 0.3f;
                    return false;
                case GamePadInputs.DPAD_UP:
                    // D-pad directions are digital, so no threshold applies and two directions can
                    // be pressed in the same snapshot when the pad reports a diagonal.
                    if (Controller.currentGamepad.DPad.Up == ButtonState.Pressed)
                        return Controller.previousGamepad.DPad.Up == ButtonState.Released;
                    return false;
                case GamePadInputs.DPAD_DOWN:
                    if (Controller.currentGamepad.DPad.Down == ButtonState.Pressed)
                        return Controller.previousGamepad.DPad.Down == ButtonState.Released;
                    return false;
                case GamePadInputs.DPAD_LEFT:
                    if (Controller.currentGamepad.DPad.Left == ButtonState.Pressed)
                        return Controller.previousGamepad.DPad.Left == ButtonState.Released;
                    return false;
                case GamePadInputs.DPAD_RIGHT:
                    if (Controller.currentGamepad.DPad.Right == ButtonState.Pressed)
                        return Controller.previousGamepad.DPad.Right == ButtonState.Released;
                    return false;
                case GamePadInputs.LEFT_STICK_UP:
                    if (Controller.currentGamepad.ThumbSticks.Left.Y >= 0.3f)
                        return Controller.previousGamepad.ThumbSticks.Left.Y < 0.3f;
                    return false;
                // Negative directions mirror the positive ones with flipped signs, held meaning at
                // or below -0.3; Y going from -0.1 to -0.4 is a press of LEFT_STICK_DOWN, and
                // staying at -0.4 on the next snapshot is not.
                case GamePadInputs.LEFT_STICK_DOWN:
                    if (Controller.currentGamepad.ThumbSticks.Left.Y <= -0.3f)
                        return Controller.previousGamepad.ThumbSticks.Left.Y > -0.3f;
                    return false;
                case GamePadInputs.LEFT_STICK_LEFT:
                    if (Controller.currentGamepad.ThumbSticks.Left.X <= -0.3f)
                        return Controller.previousGamepad.ThumbSticks.Left.X > -0.3f;
                    return false;
                case GamePadInputs.LEFT_STICK_RIGHT:
                    if (Controller.currentGamepad.ThumbSticks.Left.X >= 0.3f)
                        return Controller.previousGamepad.ThumbSticks.Left.X < 0.3f;
                    return false;
                case GamePadInputs.RIGHT_STICK_UP:
                    if (Controller.currentGamepad.ThumbSticks.Right.Y >= 0.3f)
                        return Controller.previousGamepad.ThumbSticks.Right.Y < 0.3f;
                    return false;
                case GamePadInputs.RIGHT_STICK_DOWN:
                    if (Controller.currentGamepad.ThumbSticks.Right.Y <= -0.3f)
                        return Controller.previousGamepad.ThumbSticks.Right.Y > -0.3f;
                    return false;
                case GamePadInputs.RIGHT_STICK_LEFT:
                    if (Controller.currentGamepad.ThumbSticks.Right.X <= -0.3f)
                        return Controller.previousGamepad.ThumbSticks.Right.X > -0.3f;
                    return false;
                case GamePadInputs.RIGHT_STICK_RIGHT:
                    if (Controller.currentGamepad.ThumbSticks.Right.X >= 0.3f)
                        return Controller.previousGamepad.ThumbSticks.Right.X < 0.3f;
                    return false;
                case GamePadInputs.START:
                    if (Controller.currentGamepad.Buttons.Start == ButtonState.Pressed)
                        return Controller.previousGamepad.Buttons.Start == ButtonState.Released;
                    return false;
                case GamePadInputs.BACK:
                    if (Controller.currentGamepad.Buttons.Back == ButtonState.Pressed)
                        return Controller.previousGamepad.Buttons.Back == ButtonState.Released;
                    return false;
                // NONE and unmatched values never report a press.
                default:
                    return false;
            }

        }

        /// <summary>
        /// Opposite edge to Pressed: true only on the snapshot where the control was held in
        /// previousGamepad and is not held now.
        /// </summary>
        public virtual bool Released()
        {
            switch(this.assignedInput)
            {
                case GamePadInputs.A:
                    if (Controller.currentGamepad.Buttons.A == ButtonState.Released)
                        return Controller.previousGamepad.Buttons.A == ButtonState.Pressed;
                    return false;
                case GamePadInputs.B:
                    if (Controller.currentGamepad.Buttons.B == ButtonState.Released)
                        return Controller.previousGamepad.Buttons.B == ButtonState.Pressed;
                    return false;
                case GamePadInputs.X:
                    if (Controller.currentGamepad.Buttons.X == ButtonState.Released)
                        return Controller.previousGamepad.Buttons.X == ButtonState.Pressed;
                    return false;
                case GamePadInputs.Y:
                    if (Controller.currentGamepad.Buttons.Y == ButtonState.Released)
                        return Controller.previousGamepad.Buttons.Y == ButtonState.Pressed;
                    return false;
                case GamePadInputs.SHOULDER_LEFT:
                    if (Controller.currentGamepad.Buttons.LeftShoulder == ButtonState.Released)
                        return Controller.previousGamepad.Buttons.LeftShoulder == ButtonState.Pressed;
                    return false;
                case GamePadInputs.SHOULDER_RIGHT:
                    if (Controller.currentGamepad.Buttons.RightShoulder == ButtonState.Released)
                        return Controller.previousGamepad.Buttons.RightShoulder == ButtonState.Pressed;
                    return false;
                case GamePadInputs.LEFT_STICK_BUTTON:
                    if (Controller.currentGamepad.Buttons.LeftStick == ButtonState.Released)
                        return Controller.previousGamepad.Buttons.LeftStick == ButtonState.Pressed;
                    return false;
                case GamePadInputs.RIGHT_STICK_BUTTON:
                    if (Controller.currentGamepad.Buttons.RightStick == ButtonState.Released)
                        return Controller.previousGamepad.Buttons.RightStick == ButtonState.Pressed;
                    return false;
                // Each case uses the exact complement of the matching Pressed test, so for one
                // pair of snapshots Pressed and Released cannot both be true for the same control;
                // a trigger going from 0.5 to 0.1 is released, one going from 0.5 to 0.3 is still
                // held.
                case GamePadInputs.TRIGGER_LEFT:
                    if (Controller.currentGamepad.Triggers.Left < 0.3f)
                        return Controller.previousGamepad.Triggers.Left >= 0.3f;
                    return false;
                case GamePadInputs.TRIGGER_RIGHT:
                    if (Controller.currentGamepad.Triggers.Right < 0.3f)
                        return Controller.previousGamepad.Triggers.Right >= 0.3f;
                    return false;
                case GamePadInputs.DPAD_UP:
                    if (Controller.currentGamepad.DPad.Up == ButtonState.Released)
                        return Controller.previousGamepad.DPad.Up == ButtonState.Pressed;
                    return false;
                case GamePadInputs.DPAD_DOWN:
                    if (Controller.currentGamepad.DPad.Down == ButtonState.Released)
                        return Controller.previousGamepad.DPad.Down == ButtonState.Pressed;
                    return false;
                case GamePadInputs.DPAD_LEFT:
                    if (Controller.currentGamepad.DPad.Left == ButtonState.Released)
                        return Controller.previousGamepad.DPad.Left == ButtonState.Pressed;
                    return false;
                case GamePadInputs.DPAD_RIGHT:
                    if (Controller.currentGamepad.DPad.Right == ButtonState.Released)
                        return Controller.previousGamepad.DPad.Right == ButtonState.Pressed;
                    return false;
                // A stick flicked across in one snapshot, say Y from 0.8 to -0.8, reports Released
                // for LEFT_STICK_UP and Pressed for LEFT_STICK_DOWN at the same time.
                case GamePadInputs.LEFT_STICK_UP:
                    if (Controller.currentGamepad.ThumbSticks.Left.Y < 0.3f)
                        return Controller.previousGamepad.ThumbSticks.Left.Y >= 0.3f;
                    return false;
                // For downward and leftward directions, released means the axis has risen back
                // above -0.3, for example Y moving from -0.6 to -0.2.
                case GamePadInputs.LEFT_STICK_DOWN:
                    if (Controller.currentGamepad.ThumbSticks.Left.Y > -0.3f)
                        return Controller.previousGamepad.ThumbSticks.Left.Y <= -0.3f;
                    return false;
                case GamePadInputs.LEFT_STICK_LEFT:
                    if (Controller.currentGamepad.ThumbSticks.Left.X > -0.3f)
                        return Controller.previousGamepad.ThumbSticks.Left.X <= -0.3f;
                    return false;
                case GamePadInputs.LEFT_STICK_RIGHT:
                    if (Controller.currentGamepad.ThumbSticks.Left.X < 0.3f)
                        return Controller.previousGamepad.ThumbSticks.Left.X >= 0.3f;
                    return false;
                case GamePadInputs.RIGHT_STICK_UP:
                    if (Controller.currentGamepad.ThumbSticks.Right.Y < 0.3f)
                        return Controller.previousGamepad.ThumbSticks.Right.Y >= 0.3f;
                    return false;
                case GamePadInputs.RIGHT_STICK_DOWN:
                    if (Controller.currentGamepad.ThumbSticks.Right.Y > -0.3f)
                        return Controller.previousGamepad.ThumbSticks.Right.Y <= -0.3f;
                    return false;
                case GamePadInputs.RIGHT_STICK_LEFT:
                    if (Controller.currentGamepad.ThumbSticks.Right.X > -0.3f)
                        return Controller.previousGamepad.ThumbSticks.Right.X <= -0.3f;
                    return false;
                case GamePadInputs.RIGHT_STICK_RIGHT:
                    if (Controller.currentGamepad.ThumbSticks.Right.X < 0.3f)
                        return Controller.previousGamepad.ThumbSticks.Right.X >= 0.3f;
                    return false;
                case GamePadInputs.START:
                    if (Controller.currentGamepad.Buttons.Start == ButtonState.Released)
                        return Controller.previousGamepad.Buttons.Start == ButtonState.Pressed;
                    return false;
                case GamePadInputs.BACK:
                    if (Controller.currentGamepad.Buttons.Back == ButtonState.Released)
                        return Controller.previousGamepad.Buttons.Back == ButtonState.Pressed;
                    return false;
                // NONE and unmatched values never report a release.
                default:
                    return false;
            }

        }
    }
}
