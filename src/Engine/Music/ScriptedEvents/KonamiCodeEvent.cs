/*
 * Holds a stack of input commands that starts with a single DASH entry when the event is
 * constructed. Update makes no change to the event's state.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Scenes;
using System.Collections.Generic;

namespace MelneTia.Engine.Music.ScriptedEvents
{
    class KonamiCodeEvent : ScriptedEvent
    {
        Stack<KeyAction.Command> stackImputs;

        public KonamiCodeEvent(Hero hero, string eventName, int world, int act, string[] HarmonyID) : base(hero, eventName, world, act, HarmonyID, 1, 0)
        {

            initializeStack();
        }
        /// <summary>
        /// Replaces any existing stack with a new one whose only entry is DASH.
        /// </summary>
        private void initializeStack()
        {
            stackImputs = new Stack<KeyAction.Command>();
            stackImputs.Push(KeyAction.Command.DASH);
        }
        public override void Update(GameTime gameTime)
        {

        }
    }
}
