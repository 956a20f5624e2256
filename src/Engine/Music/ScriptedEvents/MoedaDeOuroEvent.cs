/*
 * Opens a 180-update playable window when KilledSnake is called, and counts a static, shared
 * counter down once per Update.
 */
using Microsoft.Xna.Framework;
using MelneTia.Objects;

namespace MelneTia.Engine.Music.ScriptedEvents
{
    class MoedaDeOuroEvent : ScriptedEvent
    {

        public static int counter;

        public MoedaDeOuroEvent(Hero hero, string eventName, int world, int act, string[] HarmonyID) : base(hero, eventName, world, act, HarmonyID, 1, 0)
        {
            counter = 0;
        }

        /// <summary>
        /// Repeat calls restart the window at 180 and never add to it.
        /// </summary>
        public static void KilledSnake()
        {
            counter = 180;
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
