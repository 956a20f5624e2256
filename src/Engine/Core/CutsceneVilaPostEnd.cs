/*
 * Plays a short village scene only when world 8 is beaten and the world-10 prologue has not been
 * watched. The hero walks up to the woman, attacks, looks confused, and then her textbox closes
 * and she is unlocked. When the condition fails, the constructor schedules nothing.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;

namespace MelneTia.Engine.Core
{
    class CutSceneVilaPostEnd : Cutscene
    {
        /// <summary>
        /// Every time in the scene is an offset from this 1000 ms start.
        /// </summary>
        int startingTime = 1000;


        MelneTia.Objects.NPCs.Villager woman;
        bool watchedWorld10Prologue;
        bool beatenWorld8;
        public CutSceneVilaPostEnd(Rectangle area, string name)
            : base(area, name)
        {
            watchedWorld10Prologue = Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("watchedWorld10Prologue");
            beatenWorld8 = Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("world8Beaten");

            if (!watchedWorld10Prologue && beatenWorld8)
            {
                ShowCinemaBars = true;

                // woman is looked up only inside this branch, and moveHero, which reads her
                // position, is scheduled only here.
                woman = Scenes.Sandbox.Self.GetObjectByName<MelneTia.Objects.NPCs.Villager>("Woman");
                woman.LockNPC();
                // Walks between 1000 and 3500 ms until 42 units left of her; the attack comes at
                // 4000 and the confused reaction at 8500.
                AddEvent(moveHero, startingTime, startingTime + 2500);

                commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, startingTime + 3000));

                eventList.Add(new CutsceneEvent(() =>
                {
                    hero.ChangeState("confuso", true);
                }, startingTime + 7500));


                eventList.Add(new CutsceneEvent(() =>
                {
                    if (woman.textbox != null)
                    {
                        woman.textbox.appearing = false;
                        woman.textbox.disappearing = true;
                    }

                }, startingTime + 10000));

                eventList.Add(new CutsceneEvent(() =>
                {
                    // Runs at the same 11000 ms as the textbox close, so she is unlocked as her
                    // box starts disappearing.
                    woman.UnlockNPC();

                }, startingTime + 10000));
            }
        }


        private void moveHero()
        {
            if (hero.Position.X < woman.Position.X - 42)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT));
            }
        }
    }
}
