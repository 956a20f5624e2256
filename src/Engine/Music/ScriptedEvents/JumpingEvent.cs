/*
 * Makes a scripted music event playable once the hero starts at least seven jumps, each within
 * 1300 ms of the previous one; a longer pause clears the count.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Scenes;

namespace MelneTia.Engine.Music.ScriptedEvents
{
    class JumpingEvent : ScriptedEvent
    {
        double lastHeroJump;

        int jumps;

        public JumpingEvent(Hero hero, string eventName, int world, int act, string[] HarmonyID, int eventCount = 1)
            : base(hero, eventName, world, act, HarmonyID, eventCount, 0)
        {
            
        }

        public override void Update(GameTime gameTime)
        {
            if (gameTime.TotalGameTime.TotalMilliseconds - lastHeroJump > 1300)
            {
                jumps = 0;
            }

            // Only the frame the state switches into "jump" counts, so one jump is never counted
            // twice.
            if (hero.stateChanged && hero.currentState.name == "jump")
            {
                lastHeroJump = gameTime.TotalGameTime.TotalMilliseconds;
                jumps++;
            }
            // For example, a seventh jump at 5000 ms keeps the event playable until 6300 ms.
            canBePlayed = (gameTime.TotalGameTime.TotalMilliseconds - lastHeroJump < 1300 && jumps > 6);
        }

        public override void ResetScriptedEvent()
        {
            // Clears the run so replaying needs a fresh streak.
            jumps = 0;
            base.ResetScriptedEvent();
        }
    }
}
