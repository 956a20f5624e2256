/*
 * Opens a 300-update playable window when the static PlataformaNaSerpente method is called, and
 * counts it down by one per Update.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Scenes;

namespace MelneTia.Engine.Music.ScriptedEvents
{
    class PlataformaNaSerpenteEvent : ScriptedEvent
    {

        public static int counter;

        public PlataformaNaSerpenteEvent(Hero hero, string eventName, int world, int act, string[] HarmonyID) : base(hero, eventName, world, act, HarmonyID, 1, 0)
        {
            counter = 0;
        }

        /// <summary>
        /// The counter is shared by every instance; calling this again restarts the window at 300
        /// rather than extending it.
        /// </summary>
        public static void PlataformaNaSerpente()
        {
            counter = 300;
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
