/*
 * Stays playable while the hero has no horizontal speed and Velocity.Y is 0 or more. On the first
 * update where that fails, it removes itself from the sandbox's event list and sets the
 * DidntMoveRemoved switch, which both idle events require.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Scenes;
using System.Collections.Generic;

namespace MelneTia.Engine.Music.ScriptedEvents
{
    class DidntMoveAtBegginingOfStageEvent : ScriptedEvent
    {
        public DidntMoveAtBegginingOfStageEvent(Hero hero, string eventName, int world, int act, string[] HarmonyID)
            : base(hero, eventName, world, act, HarmonyID, 1, 0)
        {

        }

        public override void Update(GameTime gameTime)
        {
            if (hero.Velocity.X == 0 && hero.Velocity.Y >= 0)
            {
                canBePlayed = true;
            }
            else
            {
                // canBePlayed is not cleared on this path, so it keeps its last value.
                Sandbox.Self.scriptedEvents.scriptedEvents.Remove(this);
                SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
            }
        }
        public override bool CanBeRemoved()
        {
            // Sets the switch on this removal path as well, then returns whatever the base class
            // decides.
            SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
            return base.CanBeRemoved();
        }
    }
}
