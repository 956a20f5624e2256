/*
 * Plays a scripted talk with the NPC Cid once per save. It marks 53_Cid in both the current and
 * stage saves and skips itself when either already holds it. Times are offset to the end of the
 * current harmony. The hero walks right to x 1804, Cid alternates between talk and idleWokeUp, the
 * hero briefly faces left, and then he walks off to the right.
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
using static MelneTia.Save;

namespace MelneTia.Engine.Core
{
    class CutScene53CidBarbudo : Cutscene
    {
        private int offset;
        private Lever lever;
        private CidBarbudo cid;
        public CutScene53CidBarbudo(Rectangle area, string name)
            : base(area, name)
        {
            if (CurrentSave.saveInfo.globalSwitches.GetSwitch("53_Cid").value || StageSave.saveInfo.globalSwitches.GetSwitch("53_Cid").value)
            {
                cutSceneEnded = true;
                return;
            }
            // Both switches are set before anything is scheduled, so the check above skips the
            // scene next time even if it is left midway.
            CurrentSave.saveInfo.globalSwitches.SetSwitch("53_Cid", true);
            StageSave.saveInfo.globalSwitches.SetSwitch("53_Cid", true);
            uint ms;
            MusicManager.Self.musicBaseChannel.getPosition(out ms, FMOD.TIMEUNIT.MS);
            // Remaining milliseconds of the current harmony. For example, duration 6000, entry
            // 2000 and position 5000 give 3000.
            offset = (int)(MusicManager.Self.currentHarmony.duration - ((int)ms - (int)MusicManager.Self.currentHarmony.entry_time));
            hero.Velocity.X = 0;
            cid = Sandbox.Self.GetObjectByName<CidBarbudo>("Cid");
            AddEvent(moveHero, 500 + offset, 3500 + offset);
            AddEvent(() => cid.ChangeState("talk"), offset);
            AddEvent(() => cid.ChangeState("idleWokeUp"), 9143 + offset);
            AddEvent(() => cid.ChangeState("talk"), 27429 + offset);
            AddEvent(() => cid.ChangeState("idleWokeUp"), 36571 + offset);

            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 45000 + offset, 46500 + offset));
            // Flips the sprite for one second, from 40 s to 41 s after the offset, so the hero
            // looks back before walking right at 45 s.
            AddEvent(() => hero.animation.flip = SpriteEffects.FlipHorizontally, 40000 + offset);
            AddEvent(() => hero.animation.flip = SpriteEffects.None, 41000 + offset);
        }
        void moveHero()
        {
            // Adds an immediate RIGHT command only while the hero is left of x 1804.
            if (hero.Position.X < 1804)
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            uint ms;
            MusicManager.Self.musicBaseChannel.getPosition(out ms, FMOD.TIMEUNIT.MS);
        }        
    }

}
