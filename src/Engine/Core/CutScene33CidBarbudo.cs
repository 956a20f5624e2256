/*
 * Plays the first Cid scene once, with the Cid NPC's state changes and the hero's inputs timed
 * against the music. The 33_Cid switch is checked in both the current and the stage save, and it
 * is set in both before anything is scheduled, so a later construction ends immediately. Each time
 * is offset by the milliseconds left in the current harmony.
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
    class CutScene33CidBarbudo : Cutscene
    {
        int offset;
        Lever lever;
        CidBarbudo cid;
        public CutScene33CidBarbudo(Rectangle area, string name) : base(area, name)
        {
            if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("33_Cid").value || Save.StageSave.saveInfo.globalSwitches.GetSwitch("33_Cid").value)
            {
                cutSceneEnded = true;
                return;
            }

            Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("33_Cid", true);
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("33_Cid", true);

            uint pos = 0;
            MusicManager.Self.musicBaseChannel.getPosition(out pos, FMOD.TIMEUNIT.MS);
            // Gives the milliseconds left in the current harmony, with no sign change or
            // verificationOffset added. With 2500 left, wakingUp fires at 2500 and moveHero runs
            // from 3000 to 6000.
            offset = (int)(MusicManager.Self.currentHarmony.duration - (pos - MusicManager.Self.currentHarmony.entry_time));

            hero.Velocity.X = 0;

            cid = Sandbox.Self.GetObjectByName<CidBarbudo>("Cid");

            AddEvent(moveHero, 500 + offset, 3500 + offset);

            AddEvent(() => { cid.ChangeState("wakingUp"); }, 0 + offset);
            // The talk and idle switches are moved earlier by verificationOffset: with offset 2500
            // and verificationOffset 100, this talk starts at 9600 - 100 + 2500 = 12000.
            AddEvent(() => { cid.ChangeState("talk"); }, 9600 - (int)MusicManager.Self.verificationOffset + offset);
            AddEvent(() => { cid.ChangeState("idleWokeUp"); }, 19200 - (int)MusicManager.Self.verificationOffset + offset);
            AddEvent(() => { cid.ChangeState("talk"); }, 28800 - (int)MusicManager.Self.verificationOffset + offset);
            AddEvent(() => { cid.ChangeState("idleWokeUp"); }, 38700 + offset);
            AddEvent(() => { cid.ChangeState("idle"); }, 39000 + offset);

            commandList.Add(
                new CutsceneCommand(KeyAction.Command.RIGHT, 38400 + offset, 39500 + offset));
            commandList.Add(
                new CutsceneCommand(KeyAction.Command.JUMP, 38900 + offset, 39500 + offset));

            // The hero faces left for one second after the walk and jump from 38400 to 39500, then
            // faces right again.
            AddEvent(() => { hero.animation.flip = SpriteEffects.FlipHorizontally; }, 40000 + offset);
            AddEvent(() => { hero.animation.flip = SpriteEffects.None; }, 41000 + offset);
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
