/*
 * Plays the second Cid scene once. The 43_Cid switch is checked and set in both the current and
 * the stage save. Cid's states and the hero's flips, walk and jump are then scheduled at fixed
 * times plus the milliseconds left in the current harmony.
 */
using Microsoft.Xna.Framework;

using MelneTia.Engine.Core;
using MelneTia.Engine.Utils;
using MelneTia.Objects.NPCs;
using MelneTia.Core;
using MelneTia.Engine.Music;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Platforms;
using MelneTia.Objects;
using MelneTia.Scenes;
using Steamworks;

namespace MelneTia.Engine.Core
{
    // Cutscene do Cid Barbudo
    class CutScene43CidBarbudo : Cutscene
    {
        int offset;
        Lever lever;
        CidBarbudo cid;
        public CutScene43CidBarbudo(Rectangle area, string name) : base(area, name)
        {
            if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("43_Cid").value || Save.StageSave.saveInfo.globalSwitches.GetSwitch("43_Cid").value)
            {
                cutSceneEnded = true;
                return;
            }

            Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("43_Cid", true);
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("43_Cid", true);

            uint pos = 0;
            MusicManager.Self.musicBaseChannel.getPosition(out pos, FMOD.TIMEUNIT.MS);
            // For example, duration 4000, entry_time 9000 and position 10500 give offset 2500, so
            // wakingUp fires at 2500.
            offset = (int)(MusicManager.Self.currentHarmony.duration - (pos - MusicManager.Self.currentHarmony.entry_time));

            hero.Velocity.X = 0;

            cid = Sandbox.Self.GetObjectByName<CidBarbudo>("Cid");

            AddEvent(() => { cid.ChangeState("wakingUp"); }, 0 + offset);
            // Times are built from 11001 and 21334: talk at 11001, idleWokeUp at 21334, talk again
            // at 32335 and idleWokeUp at 42668, then idle at 43000.
            AddEvent(() => { cid.ChangeState("talk"); }, 11001 + offset);
            AddEvent(() => { cid.ChangeState("idleWokeUp"); }, 21334 + offset);
            // The hero faces left from 21600 until 27334 (21334 + 6000), inside Cid's idleWokeUp
            // stretch from 21334 to 32335.
            AddEvent(() => { hero.animation.flip = SpriteEffects.FlipHorizontally; }, 21600 + offset);
            AddEvent(() => { hero.animation.flip = SpriteEffects.None; }, 21334 + 6000 + offset);

            AddEvent(() => { cid.ChangeState("talk"); }, 11001 + 21334 + offset);
            AddEvent(() => { cid.ChangeState("idleWokeUp"); }, 21334 + 21334 + offset);
            AddEvent(() => { cid.ChangeState("idle"); }, 43000 + offset);

            commandList.Add(
                new CutsceneCommand(KeyAction.Command.RIGHT, 45000 + offset, 45800 + offset));

            // A second RIGHT plus a JUMP from 46800, after a first RIGHT from 45000 to 45800.
            commandList.Add(
                new CutsceneCommand(KeyAction.Command.RIGHT, 46800 + offset, 47500 + offset));
            commandList.Add(
                new CutsceneCommand(KeyAction.Command.JUMP, 46800 + offset, 47800 + offset));

            // Another one-second face-left at 61000, well after the last command at 47800.
            AddEvent(() => { hero.animation.flip = SpriteEffects.FlipHorizontally; }, 61000 + offset);
            AddEvent(() => { hero.animation.flip = SpriteEffects.None; }, 62000 + offset);
        }

        /// <summary>
        /// Each call while the hero is left of X 4520 queues a RIGHT command at time 0.
        /// </summary>
        void moveHero()
        {
            if (hero.Position.X < 4520)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            uint pos = 0;
            MusicManager.Self.musicBaseChannel.getPosition(out pos, FMOD.TIMEUNIT.MS);
        }
    }
}
