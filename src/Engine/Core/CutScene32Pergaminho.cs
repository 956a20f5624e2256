/*
 * Scripts the shield-upgrade sequence as timed hero inputs kept in step with the music. The
 * constructor reads the FMOD base channel position and turns it into an offset from the current
 * harmony. It may restart the next music event at that offset, then schedules each command and
 * event at a fixed time plus that offset. The two move helpers run as timed events and keep
 * queuing RIGHT presses until the hero reaches a set X, so later inputs start from a known spot.
 * Nothing is scheduled if F3A2_SHIELDUPGRADE is already set in the stage save.
 */
using Microsoft.Xna.Framework;

using MelneTia.Engine.Core;
using MelneTia.Engine.Utils;
using MelneTia.Objects.NPCs;
using System;
using MelneTia.Core;
using MelneTia.Engine.Music;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Platforms;
using MelneTia.Objects;
using MelneTia.Scenes;
using Steamworks;
using Microsoft.Xna.Framework.Input;

namespace MelneTia.Engine.Core
{
    //Cutscene do Shield Upgrade
    class CutScene32Pergaminho : Cutscene
    {
        public CutScene32Pergaminho(Rectangle area, string name) : base(area, name)
        {
            // The upgrade was already seen, so the cutscene is flagged ended and no commands are
            // queued.
            if (Save.StageSave.saveInfo.globalSwitches.GetSwitch("F3A2_SHIELDUPGRADE").value)
            {
                cutSceneEnded = true;
                return;
            }

            uint pos = 0;
            MusicManager.Self.musicBaseChannel.getPosition(out pos, FMOD.TIMEUNIT.MS);
            // Gives the time left in the current harmony: with duration 4000, entry_time 9000 and
            // position 10500 this is 4000 - 1500 = 2500.
            int offset = (int)(MusicManager.Self.currentHarmony.duration - (pos - MusicManager.Self.currentHarmony.entry_time));
            // The sign is dropped and verificationOffset is added, so in that example offset
            // becomes 2500 + verificationOffset.
            offset = Math.Abs(offset) + (int)MusicManager.Self.verificationOffset;

            if (offset < MusicManager.Self.verificationOffset)
            {
                // If the current event is named Item, the music is left alone. Otherwise its
                // melody stops, the next event starts, and that new melody is moved to offset
                // milliseconds.
                if (MusicManager.Self.currentEvent?.name != "Item")
                {
                    MusicManager.Self.currentEvent?.melodyChannel.stop();
                    MusicManager.Self.TryPlayNextEvent();
                    MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)offset, FMOD.TIMEUNIT.MS);
                }
            }

            AddEvent(moveHero, 6000 + offset, 8000 + offset);
            commandList.Add(
                new CutsceneCommand(KeyAction.Command.JUMP, 6100 + offset, 7000 + offset));

            AddEvent(moveHero2, 10000 + offset, 11000 + offset);
            commandList.Add(
                new CutsceneCommand(KeyAction.Command.ATTACK, 11000 + offset));

            commandList.Add(
                new CutsceneCommand(KeyAction.Command.RIGHT, 16000 + offset, 18000 + offset));
            commandList.Add(
                new CutsceneCommand(KeyAction.Command.RIGHT, 16000 + offset, 18000 + offset));
            commandList.Add(
                new CutsceneCommand(KeyAction.Command.LEFT, 18000 + offset, 20500 + offset));

            commandList.Add(
                new CutsceneCommand(KeyAction.Command.RIGHT, 20550 + offset));
            commandList.Add(
                new CutsceneCommand(KeyAction.Command.LEFT, 21050 + offset));

            commandList.Add(
                new CutsceneCommand(KeyAction.Command.RIGHT, 21550 + offset));

            commandList.Add(
                new CutsceneCommand(KeyAction.Command.DEFEND, 25500 + offset, 36000 + offset));

            commandList.Add(
                new CutsceneCommand(KeyAction.Command.RIGHT, 26000 + offset, 27000 + offset));
            commandList.Add(
                new CutsceneCommand(KeyAction.Command.LEFT, 27500 + offset, 28500 + offset));
            commandList.Add(
                new CutsceneCommand(KeyAction.Command.RIGHT, 29000 + offset, 29550 + offset));


            commandList.Add(
                new CutsceneCommand(KeyAction.Command.UP, 30000 + offset, 35000 + offset));
            commandList.Add(
                new CutsceneCommand(KeyAction.Command.LEFT, 31000 + offset, 31550 + offset));
            commandList.Add(
                new CutsceneCommand(KeyAction.Command.RIGHT, 32000 + offset, 34000 + offset));

            commandList.Add(
                new CutsceneCommand(KeyAction.Command.RIGHT, 37500 + offset, 39580 + offset));
            commandList.Add(
                new CutsceneCommand(KeyAction.Command.LEFT, 42800 + offset, 43700 + offset));
            commandList.Add(
                new CutsceneCommand(KeyAction.Command.RIGHT, 43820 + offset));

            commandList.Add(
                new CutsceneCommand(KeyAction.Command.RIGHT, 44420 + offset, 46020 + offset));
            commandList.Add(
                new CutsceneCommand(KeyAction.Command.JUMP, 45000 + offset, 46600 + offset));

        }

        /// <summary>
        /// Runs as an event between 6000 and 8000 plus offset. Each call while the hero is left of
        /// X 4992 queues another RIGHT command at time 0, and it stops adding input once the hero
        /// is there.
        /// </summary>
        void moveHero()
        {
            if (hero.Position.X < 4992)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
            }
        }
        /// <summary>
        /// Same pattern for the 10000 to 11000 window, with 5024 as the target X, just before the
        /// ATTACK at 11000.
        /// </summary>
        void moveHero2()
        {
            if (hero.Position.X < 5024)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
            }
        }
    }
}
