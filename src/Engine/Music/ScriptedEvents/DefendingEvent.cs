/*
 * Adds up the time the hero spends in a state whose name contains "defense". The event becomes
 * playable after more than 6000 ms of this without a break.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Scenes;
using System;
using System.Linq;

namespace MelneTia.Engine.Music.ScriptedEvents
{
    class DefendingEvent : ScriptedEvent
    {
        double timeDefending;

        public DefendingEvent(Hero hero, string eventName, int world, int act, string[] HarmonyID, int eventCount = 1)
            : base(hero, eventName, world, act, HarmonyID, eventCount, 0)
        {

        }

        public override void Update(GameTime gameTime)
        {
            // A blocked projectile zeroes the timer, but if the hero is still defending, this
            // update's time is added right after.
            if (hero.defendedProjectile)
            {
                timeDefending = 0;
            }

            if (hero.currentState.name.Contains("defense"))
            {
                // This adds the millisecond part of the elapsed span. Example: with 16 ms steps,
                // the timer reaches 6016 ms after 376 straight updates.
                timeDefending += gameTime.ElapsedGameTime.Milliseconds;
            }
            else
            {
                timeDefending = 0;
            }
            canBePlayed = (timeDefending > 6000);
        }

        public override void ResetScriptedEvent()
        {
            timeDefending = 0;
            base.ResetScriptedEvent();
        }
    }
}
