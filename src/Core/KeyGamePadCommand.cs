/*
 * Pairs a keyboard binding and a gamepad binding for the same command; the parameterless
 * constructor leaves both fields null.
 */
using Microsoft.Xna.Framework.Input;

namespace MelneTia.Core
{
    public class KeyGamePadCommand
    {
        public KeyGamePadCommand()
        {

        }

        public KeyGamePadCommand(KeyAction.Command command, Keys key, GamePadAction.GamePadInputs input)
        {
            this.keyAction = new KeyAction(command, key);
            this.gamePadAction = new GamePadAction(command, input);
        }

        public KeyAction keyAction;

        public GamePadAction gamePadAction;
    }
}
