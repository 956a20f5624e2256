/*
 * Scripts a timed demonstration in which the hero attacks, then jumps around to show off the
 * scroll. It is skipped once the stage save has the F5A2_jumpScroll switch. Every time is shifted
 * by an offset read from the music, so the script starts relative to the end of the current
 * harmony. The hero is first walked left to x 8388 and then driven by a fixed list of timed key
 * commands.
 */
using MelneTia.Core;
using MelneTia.Engine.Music;
using MelneTia.Objects;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using static MelneTia.Save;
using System;

namespace MelneTia.Engine.Core
{
    class CutScene52Pergaminho : Cutscene
    {
        public CutScene52Pergaminho(Rectangle area, string name)
            : base(area, name)
        {
            if (StageSave.saveInfo.globalSwitches.GetSwitch("F5A2_jumpScroll").value) //Já tem o pergaminho
            {
                cutSceneEnded = true;
                return;
            }
            uint ms1;
            MusicManager.Self.musicBaseChannel.getPosition(out ms1, FMOD.TIMEUNIT.MS);

            int offset;
            // Milliseconds left in the current harmony: its duration minus the time since its
            // entry, read from the base channel. With duration 4000, entry 1000 and position 2500,
            // the result is 2500.
            offset = (int)(MusicManager.Self.currentHarmony.duration - ((int)ms1 - (int)MusicManager.Self.currentHarmony.entry_time));
            // Turns a negative remainder into a positive delay and adds verificationOffset. A
            // remainder of -300 with verificationOffset 200 gives 500.
            offset = Math.Abs(offset) + (int)MusicManager.Self.verificationOffset * 1;
            if (offset < (int)MusicManager.Self.verificationOffset)
            {
                if (MusicManager.Self.currentEvent?.name != "Item")
                {
                    // Se não for evento verificar se é bem uma balada do item
                    MusicManager.Self.currentEvent?.melodyChannel.stop();
                    MusicManager.Self.TryPlayNextEvent();
                    MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)offset, FMOD.TIMEUNIT.MS);
                }
            }

            MusicManager.Self.obrigarotyPlay.Clear();
            // moveHero is registered for the window from offset to 3500 + offset, so it can keep
            // steering the hero left over that span.
            AddEvent(moveHero, offset, 3500 + offset);
            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 3000 + offset));

            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 6200 + offset, 6500 + offset));

            // The 50 ms gap between the two JUMP windows releases the button before pressing it
            // again. The same pattern repeats at 14500/14550 and 16200/16250.
            commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, 11000 + offset, 11500 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, 11550 + offset, 13000 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 14000 + offset, 15000 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, 14000 + offset, 14500 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, 14550 + offset, 15300 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 15700 + offset, 17000 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, 15700 + offset, 16200 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, 16250 + offset, 17500 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 17500 + offset, 17650 + offset));
        }

        /// <summary>
        /// Queues an immediate LEFT command only while the hero is right of x 8388, so calls stop
        /// pushing once that x is reached.
        /// </summary>
        void moveHero()
        {
            if (hero.Position.X > 8388)
                commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 0));
        }       
    }
}
