/*
 * Adds up time while the hero's state name contains "idle". The timer is zeroed by a blocked
 * projectile or by any other state. The event becomes playable past 6000 ms, but only while both
 * the DidntMoveRemoved and IdleEvent2Removed switches are set.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Scenes;
using System;
using System.Linq;

namespace MelneTia.Engine.Music.ScriptedEvents
{
    class IdleEvent2 : ScriptedEvent
    {
        double timeIdle;
        Switch switchDidntRemove;
        Switch IdleEvent1Removed;

        public IdleEvent2(Hero hero, string eventName, int world, int act, string[] HarmonyID)
            : base(hero, eventName, world, act, HarmonyID, 1, 0)
        {
            switchDidntRemove = SwitchManager.local.GetSwitch("DidntMoveRemoved");
            // This switch is looked up under the name IdleEvent2Removed and is the third condition
            // for playing.
            IdleEvent1Removed = SwitchManager.local.GetSwitch("IdleEvent2Removed");
        }

        public override void Update(GameTime gameTime)
        {
            if (hero.defendedProjectile)
            {
                timeIdle = 0;
            }

            if (hero.currentState.name.Contains("idle"))
            {
                timeIdle += gameTime.ElapsedGameTime.Milliseconds;
            }
            else
            {
                timeIdle = 0;
            }

            // All three conditions must hold. With either switch unset, the timer still runs but
            // the flag stays false.
            canBePlayed = (timeIdle > 6000 && switchDidntRemove.value && IdleEvent1Removed.value);
        }
    }
}
