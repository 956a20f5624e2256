/*
 * Follows the crystal_s switch: the event is playable in exactly those updates where that switch's
 * value is true.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Scenes;

namespace MelneTia.Engine.Music.ScriptedEvents
{
    class Puzzle42CompletedEvent : ScriptedEvent
    {
        Switch puzzleCompleted;

        public Puzzle42CompletedEvent(Hero hero, string eventName, int world, int act, string[] HarmonyID, int eventCount = 1)
            : base(hero, eventName, world, act, HarmonyID, eventCount, 0)
        {
            // The switch is looked up once at construction; Update only reads its value.
            puzzleCompleted = SwitchManager.local.GetSwitch("crystal_s");
        }

        public override void Update(GameTime gameTime)
        {
            canBePlayed = puzzleCompleted.value;
        }
    }
}
