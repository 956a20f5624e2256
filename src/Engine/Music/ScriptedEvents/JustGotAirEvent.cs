/*
 * When GotAir is called while the hero's air is at or below a quarter of its maximum, it opens a
 * 420-update playable window on a static counter. The event is flagged high priority.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Scenes;

namespace MelneTia.Engine.Music.ScriptedEvents
{
    class JustGotAirEvent : ScriptedEvent
    {
        public static int counter;

        public JustGotAirEvent(Hero hero, string eventName, int world, int act, string[] HarmonyID, int eventcount = 1)
            : base(hero, eventName, world, act, HarmonyID, eventcount, 0)
        {
            counter = 0;
            highPriority = true;
        }

        public static void GotAir()
        {
            // This reads the hero from Sandbox.Self, not from the instance's hero. Example: with
            // MaxAir 100 the limit is 25, so a call at 25 air starts the window and a call at 26
            // does nothing.
            if (Sandbox.Self.hero.CurrentAir <= Sandbox.Self.hero.MaxAir / 4)
            {
                counter = 420;
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (counter > 0)
            {
                counter--;
            }

            canBePlayed = (counter > 0);
        }
    }
}
