/*
 * Counts consecutive updates in which the hero's state name contains "fire" and makes the event
 * playable once the streak passes 180. Leaving that state for a single update resets the streak.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Scenes;
using System;
using System.Linq;

namespace MelneTia.Engine.Music.ScriptedEvents
{
    class FireSwordEvent : ScriptedEvent
    {
        int counter;

        public FireSwordEvent(Hero hero, string eventName, int world, int act, string[] HarmonyID, int eventcount = 1) : base(hero, eventName, world, act, HarmonyID, eventcount, 0)
        {
            counter = 0;
        }

        public override void Update(GameTime gameTime)
        {
            if (hero.currentState.name.Contains("fire"))
            {
                counter++;
            }
            else
            {
                counter = 0;
            }

            // The counter starts at 0, so the 181st straight "fire" update is the first playable
            // one.
            canBePlayed = (counter > 180);
        }
    }
}
