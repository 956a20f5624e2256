/*
 * Centres the hero in the trigger area and makes him step right, left, then right again. It sends
 * BigTornado toward him 5 s after the end of the current harmony. Unlike the other timed entries,
 * the centring event starts at 0 rather than at the offset.
 */
using MelneTia.Core;
using MelneTia.Engine.Music;
using MelneTia.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using static MelneTia.Save;

namespace MelneTia.Engine.Core
{
    class CutScene53Tornado : Cutscene
    {
        public CutScene53Tornado(Rectangle area, string name)
            : base(area, name)
        {
            uint ms;
            MusicManager.Self.musicBaseChannel.getPosition(out ms, FMOD.TIMEUNIT.MS);
            int offset = (int)(MusicManager.Self.currentHarmony.duration - ((int)ms - (int)MusicManager.Self.currentHarmony.entry_time));

            AddEvent(MoveHero, 0, 1500 + offset);
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 1501 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 2500 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 2900 + offset));

            AddEvent(() => BigTornado.GoHero(), 5000 + offset);
        }

        /// <summary>
        /// Keeps the hero within 10 units of the area's horizontal centre. Left of that band it
        /// queues RIGHT, right of it it queues LEFT, and inside the band it queues nothing.
        /// </summary>
        private void MoveHero()
        {
            if (hero.Position.X < area.Center.X - 10)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
                return;
            }

            if (hero.Position.X > area.Center.X + 10)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 0));
                return;
            }
        }
    }

}
