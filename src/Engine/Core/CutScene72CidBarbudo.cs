/*
 * A one-time scene where Cid wakes and talks, timed to the music. The start is pushed to the end
 * of the current harmony segment. Cid's states, a short walk by the hero and his turns are then
 * scheduled from that point.
 */
using Microsoft.Xna.Framework;
using MelneTia.Core;
using static MelneTia.Core.KeyAction;
using MelneTia.Scenes;
using MelneTia.Objects.NPCs;
using MelneTia.Engine.Music;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Objects.GameObjects;

namespace MelneTia.Engine.Core
{
    class CutScene72CidBarbudo : Cutscene
    {
        int offset;
        Lever lever;
        CidBarbudo cid;
        public CutScene72CidBarbudo(Rectangle area, string name) : base(area, name)
        {
            // If either save already has the 72_Cid switch, the scene is skipped. Otherwise both
            // saves get the switch, so the scene cannot replay from either one.
            if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("72_Cid").value == true || Save.StageSave.saveInfo.globalSwitches.GetSwitch("72_Cid").value == true)
            {
                cutSceneEnded = true;
                return;
            }
            Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("72_Cid", true);
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("72_Cid", true);

            uint part = 0;
            MusicManager.Self.musicBaseChannel.getPosition(out part, FMOD.TIMEUNIT.MS);
            // This is the time left in the current harmony, in ms. For example, duration 8000,
            // entry_time 2000 and position 5000 give 8000 - (5000 - 2000) = 5000, so every timing
            // below starts at the next segment boundary.
            offset = (int)(MusicManager.Self.currentHarmony.duration - (part - MusicManager.Self.currentHarmony.entry_time));

            // The hero stays invulnerable through the scene until the last event, at 29426 +
            // offset, sets this back to 0.
            hero.InvulCounter = 2400;
            hero.Velocity.X = 0;

            cid = Sandbox.Self.GetObjectByName<CidBarbudo>("Cid");

            // moveHero runs in this window and adds a right press only while X < 1285, so the hero
            // walks up to that spot and stops.
            AddEvent(delegate { moveHero(); }, 500 + offset, 3500 + offset);
            AddEvent(delegate { cid.ChangeState("wakingUp"); }, offset);
            // The talk and idleWokeUp switches subtract verificationOffset. The wakingUp, final
            // idle and hero timings do not.
            AddEvent(delegate {cid.ChangeState("talk"); }, 6624 - (int)MusicManager.Self.verificationOffset + offset);
            AddEvent(delegate { cid.ChangeState("idleWokeUp"); }, 13213 - (int)MusicManager.Self.verificationOffset + offset);
            AddEvent(delegate { cid.ChangeState("talk"); }, 19837 - (int)MusicManager.Self.verificationOffset + offset);
            AddEvent(delegate { cid.ChangeState("idleWokeUp"); }, 27226 - (int)MusicManager.Self.verificationOffset + offset);
            AddEvent(delegate { cid.ChangeState("idle"); }, 28426 + offset);

            commandList.Add(new CutsceneCommand(Command.RIGHT, 27426+offset, 28426 + offset));
            // After the walk right that ends at 28426 + offset, the hero faces left for 700 ms and
            // then turns back.
            AddEvent(delegate {hero.animation.flip = SpriteEffects.FlipHorizontally; }, 28726 + offset);
            AddEvent(delegate {hero.animation.flip = SpriteEffects.None; hero.InvulCounter = 0; }, 29426 + offset);
        }

        void moveHero()
        {
            if (hero.Position.X < 1285)
            {
                commandList.Add(new CutsceneCommand(Command.RIGHT, 0));
            }
        }
    }
}
