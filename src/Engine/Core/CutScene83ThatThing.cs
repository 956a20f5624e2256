/*
 * Scripts a boss introduction. At 16000 ms the boss enters "introdução" and the intro switch is
 * set, and at 20000 ms the AlienPlatform is killed. Over 0 to 40000 ms the code checks switches
 * Event001 to Event003 in order, adding a short walk right for each one found set. Once Event002
 * is set, the boss closes its shield and the scene ends about 3.5 s later.
 */
using MelneTia.Objects;

namespace MelneTia.Engine.Core
{
    class CutScene83ThatThing : Cutscene
    {
        AlienBoss alienBoss;
        /// <summary>
        /// Number of the EventNNN switch awaited next. It starts at 1, and checks stop after 3.
        /// </summary>
        int movementIndex;

        public CutScene83ThatThing(Microsoft.Xna.Framework.Rectangle area, string name)
            : base(area, name)
        {
            alienBoss = Scenes.Sandbox.Self.GetObjectByName<AlienBoss>("Papa Bidi");

            movementIndex = 1;

            AddEvent(() =>
            {
                Scenes.Sandbox.Self.GetObjectByName<AlienPlatform>("AlienPlatform").kill = true;
            }, 20000);
            
            AddEvent(() =>
            {
                alienBoss.ChangeState("introdução", true);
                SwitchManager.local.SetSwitch("intro", true);
            }, 16000);

            AddEvent(AddMovement, 0, 40000);
            AddEvent(CutsceneEnder, 0, 40000);
        }

        void AddMovement()
        {
            if (movementIndex > 3)
                return;
            // Example: with movementIndex 2 this reads Event002. If that switch is set, the index
            // becomes 3 and the hero walks right for 600 ms starting from the current cutscene
            // time.
            if (SwitchManager.local.GetSwitchValue("Event00" + movementIndex))
            {
                movementIndex++;
                commandList.Add(new CutsceneCommand(MelneTia.Core.KeyAction.Command.RIGHT, (int)cutsceneTime.TotalMilliseconds, (int)cutsceneTime.TotalMilliseconds + 600));
            }
        }

        void CutsceneEnder()
        {
            // Each call that finds Event002 set restates the boss and schedules the end 3486 ms
            // after the current cutscene time.
            if (SwitchManager.local.GetSwitchValue("Event002"))
            {
                alienBoss.ChangeState("escudo fechando fresta", true);
                AddEvent(() =>
                {
                    cutSceneEnded = true;
                }, (int)cutsceneTime.TotalMilliseconds + 3486);
            }
        }

        /// <summary>
        /// Empty override. In this scene, cutSceneEnded is set only by the event that CutsceneEnder
        /// schedules.
        /// </summary>
        public override void VerifyCutsceneEnd()
        {
        }
    }
}
