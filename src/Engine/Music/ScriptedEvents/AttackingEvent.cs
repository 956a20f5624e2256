/*
 * Counts the updates in which the hero enters a state whose name contains "attack" and makes the
 * event playable once more than nine attacks form an unbroken streak. The streak breaks when the
 * hero lands a hit on an enemy or when 1300 ms pass without an attack.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Scenes;
using System;
using System.Linq;

namespace MelneTia.Engine.Music.ScriptedEvents
{
    class AttackingEvent : ScriptedEvent
    {
        double lastHeroAttack;
        int attacks;

        public AttackingEvent(Hero hero, string eventName, int world, int act, string[] HarmonyID, int eventCount = 1)
            : base(hero, eventName, world, act, HarmonyID, eventCount, 0)
        {

        }

        public override void Update(GameTime gameTime)
        {
            // The reset runs before counting, so if hitAnEnemy is set, an attack starting in this
            // same update still counts as one.
            if (gameTime.TotalGameTime.TotalMilliseconds - lastHeroAttack > 1300 || hero.hitAnEnemy)
            {
                attacks = 0;
            }

            if (hero.stateChanged && hero.currentState.name.Contains("attack"))
            {
                lastHeroAttack = gameTime.TotalGameTime.TotalMilliseconds;
                attacks++;
            }
            // Example: ten attacks 1 s apart give attacks = 10, so the flag stays true until 1300
            // ms after the last attack.
            canBePlayed = (gameTime.TotalGameTime.TotalMilliseconds - lastHeroAttack < 1300 && attacks > 9);
        }

        public override void ResetScriptedEvent()
        {
            attacks = 0;
            base.ResetScriptedEvent();
        }
    }
}
