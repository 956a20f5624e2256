/*
 * Binds a game command to one keyboard key and hands the held, just-pressed and just-released
 * checks for that key to Controller, matching the three queries of the gamepad binding.
 */
using Microsoft.Xna.Framework.Input;

namespace MelneTia.Core
{
    public class KeyAction
    {
        /// <summary>
        /// Leaves command at UP and assignedKey at the zero value of Keys until they are assigned.
        /// </summary>
        public KeyAction()
        {
        }

        public KeyAction(Command command, Keys key)
        {
            this.command = command;
            this.assignedKey = key;
        }

        public Command command;

        public Keys assignedKey;

        public enum Command
        {
            UP,
            DOWN,
            LEFT,
            RIGHT,
            ATTACK,
            DEFEND,
            DASH,
            JUMP,
            USE_POTION,
            HOOKSHOT,
            INVIS_POTION,
            CROSSBOW,
            PAUSE,
            SELECT
        }

        public bool Pressed()
        {
            return Controller.KeyPressed(assignedKey);

        }
        public bool IsDown()
        {
            return Controller.KeyDown(assignedKey);

        }

        public bool Released()
        {
            return Controller.KeyReleased(assignedKey);

        }
    }
}
