/*
 * Playable whenever the hero's air is at or below a quarter of its maximum, checked fresh each
 * update. The event is flagged high priority, and its reset only sets a cooldown of 60 without
 * calling the base reset.
 */
using Microsoft.Xna.Framework;
using MelneTia.Objects;

namespace MelneTia.Engine.Music.ScriptedEvents
{
    class LowAirEvent : ScriptedEvent
    {

        public LowAirEvent(Hero hero, string eventName, int world, int act, string[] HarmonyID, int eventcount = 1)
            : base(hero, eventName, world, act, HarmonyID, eventcount, 0)
        {
            highPriority = true;
        }

        public override void Update(GameTime gameTime)
        {
            canBePlayed = hero.CurrentAir <= hero.MaxAir / 4;
        }

        public override void ResetScriptedEvent()
        {
            cooldown = 60;
        }
    }
}
