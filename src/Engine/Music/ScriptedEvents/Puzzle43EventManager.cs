/*
 * Counts how many of seven socket switches are on and makes the event playable when that count
 * reaches countPlays + 1. Its reset clears the flag and sets the cooldown to 0 without calling the
 * base reset.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Scenes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneTia.Engine.Music.ScriptedEvents
{
    class Puzzle43EventManager : ScriptedEvent
    {
        List<Switch> socketSwitches;

        public Puzzle43EventManager(Hero hero, string eventName, int world, int act, string[] HarmonyID, int eventcount = 1)
            : base(hero, eventName, world, act, HarmonyID, eventcount, 0)
        {
            // List order does not matter; only the number of set switches is used.
            socketSwitches = new List<Switch>()
            { SwitchManager.local.GetSwitch("SocketB10"),
              SwitchManager.local.GetSwitch("SocketB11"),
              SwitchManager.local.GetSwitch("SocketB17"),
              SwitchManager.local.GetSwitch("SocketB13"),
              SwitchManager.local.GetSwitch("SocketB14"),
              SwitchManager.local.GetSwitch("SocketB15A"),
              SwitchManager.local.GetSwitch("SocketB15B")
            };
        }

        public override void Update(GameTime gameTime)
        {
            int complete = 0;

            for (int i = 0; i < socketSwitches.Count(); i++)
            {
                if (socketSwitches[i].value)
                    complete++;
            }

            // Example: with countPlays at 2, three or more set sockets make it playable; with
            // countPlays at 0 and no sockets set, it stays false.
            canBePlayed = (complete >= countPlays + 1);

        }

        public override void ResetScriptedEvent()
        {
            canBePlayed = false;
            cooldown = 0;
        }
    }
}
