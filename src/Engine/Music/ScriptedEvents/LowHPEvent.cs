/*
 * Playable whenever the hero's currentHP is 4 or less, checked fresh each update, so the flag
 * drops as soon as HP rises above 4. Its reset only sets a cooldown of 60.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Scenes;

namespace MelneTia.Engine.Music.ScriptedEvents
{
    class LowHPEvent : ScriptedEvent
    {

        public LowHPEvent(Hero hero, string eventName, int world, int act, string[] HarmonyID, int eventcount = 1) : base(hero, eventName, world, act, HarmonyID, eventcount, 0)
        {
        }

        public override void Update(GameTime gameTime)
        {
            canBePlayed = hero.currentHP <= 4;
        }

        public override void ResetScriptedEvent()
        {
            cooldown = 60;
        }
    }
}
