/*
 * Makes its music event playable only while the hero's X position is exactly 10 and the left
 * command is held. Its reset sets a cooldown of 60 and does not call the base reset.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Scenes;

namespace MelneTia.Engine.Music.ScriptedEvents
{
    class AndandoPraTrasEvent : ScriptedEvent
    {
        public AndandoPraTrasEvent(Hero hero, string eventName, int world, int act, string[] HarmonyID, int eventcount = 1) : base(hero, eventName, world, act, HarmonyID, eventcount, 0)
        {

        }

        public override void Update(GameTime gameTime)
        {
            // This is an exact float comparison, so an X of 10.01 leaves the flag false.
            canBePlayed = (hero.Position.X == 10 && Controller.KeyDown(KeyAction.Command.LEFT));
        }

        public override void ResetScriptedEvent()
        {
            cooldown = 60;
        }

    }
}
