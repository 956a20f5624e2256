/*
 * Counts time while the hero's state name equals the state string passed to the constructor. The
 * event becomes playable after more than 6000 ms of this without a break.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using MelneTia.Objects;

namespace MelneTia.Engine.Music.ScriptedEvents
{
    class InStateEvent : ScriptedEvent
    {
        double timeTakingCover;
        string state;

        public InStateEvent(Hero hero, string eventName, int world, int act, string[] HarmonyID, string state, int eventcount = 1)
            : base(hero, eventName, world, act, HarmonyID, eventcount, 0)
        {
            this.state = state;
        }

        public override void Update(GameTime gameTime)
        {
            // This is an exact, case-sensitive match, unlike the Contains checks elsewhere; any
            // other state zeroes the timer.
            if (hero.currentState.name == state)
            {
                timeTakingCover += gameTime.ElapsedGameTime.Milliseconds;
            }
            else
            {
                timeTakingCover = 0;
            }

            // Example: with 20 ms steps, 301 straight updates in the state reach 6020 ms and the
            // flag turns true.
            canBePlayed = (timeTakingCover > 6000);
        }

        public override void ResetScriptedEvent()
        {
            timeTakingCover = 0;
            base.ResetScriptedEvent();
        }
    }
}
