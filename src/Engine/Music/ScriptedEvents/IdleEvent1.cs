/*
 * Measures how long the hero stays in a state whose name contains "idle". The event is playable
 * past 8000 ms, but only while the DidntMoveRemoved switch is set. A blocked projectile, a stage
 * change, a cutscene, riding the minecart, or a state containing "swimming" each zero the timer in
 * that update.
 */
using MelneTia.Core;
using MelneTia.Engine.Core;
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Scenes;
using System;
using System.Linq;

namespace MelneTia.Engine.Music.ScriptedEvents
{
    class IdleEvent1 : ScriptedEvent
    {
        double timeIdle;

        Switch switchDidntRemove;

        public IdleEvent1(Hero hero, string eventName, int world, int act, string[] HarmonyID, int eventCount = 1)
            : base(hero, eventName, world, act, HarmonyID, eventCount, 1200)
        {
            // This switch is the second playability condition; Update reads only its value.
            switchDidntRemove = SwitchManager.local.GetSwitch("DidntMoveRemoved");
        }

        /// <summary>
        /// Wraps a single harmony ID in a one-element array before passing it to the base
        /// constructor.
        /// </summary>
        public IdleEvent1(Hero hero, string eventName, int world, int act, string HarmonyID)
            : base(hero, eventName, world, act, new string[] { HarmonyID }, 1200, 0)
        {
            switchDidntRemove = SwitchManager.local.GetSwitch("DidntMoveRemoved");
        }

        public override void Update(GameTime gameTime)
        {
            if (hero.defendedProjectile)
            {
                timeIdle = 0;
            }

            if (Sandbox.Self.changingStage)
            {
                timeIdle = 0;
            }

            if (CutSceneManager.onCutScene)
            {
                timeIdle = 0;
            }

            if (hero.heroInMinecart)
            {
                timeIdle = 0;
            }

            // This runs after the resets above, so an idle hero still gains one step of time in a
            // reset update. While a reset condition persists, the timer never exceeds a single
            // step.
            if (hero.currentState.name.Contains("idle"))
            {
                timeIdle += gameTime.ElapsedGameTime.Milliseconds;
            }
            else
            {
                timeIdle = 0;
            }

            // This check comes last, so a state name containing both "idle" and "swimming" still
            // ends the update at 0.
            if (hero.currentState.name.Contains("swimming"))
            {
                timeIdle = 0;
            }


            // Example: with the switch set and 16 ms steps, 501 straight idle updates give 8016
            // ms, which is more than 8000.
            canBePlayed = (timeIdle > 8000 && switchDidntRemove.value);
        }

        public override void ResetScriptedEvent()
        {
            timeIdle = 0;
            base.ResetScriptedEvent();
        }
    }
}
