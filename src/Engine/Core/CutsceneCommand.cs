/*
 * One scripted input for a cutscene: either a single press at pressTime or a hold from initialTime
 * to finalTime, told apart by isInstantEvent. The press form leaves both range times at 0, and the
 * hold form leaves pressTime at 0.
 */
using MelneTia.Core;

namespace MelneTia.Engine.Core
{
    class CutsceneCommand
    {
        public KeyAction.Command command;
        public bool isInstantEvent;
        public double initialTime;
        public double finalTime;
        public double pressTime;

        public CutsceneCommand(KeyAction.Command command, int pressTime = 0)
        {
            isInstantEvent = true;
            this.command = command;
            this.pressTime = pressTime;
        }

        public CutsceneCommand(KeyAction.Command command, int initialTime, int finalTime)
        {
            isInstantEvent = false;
            this.command = command;
            this.initialTime = initialTime;
            this.finalTime = finalTime;
        }
    }
}
