/*
 * Plays the Cid wake-up scene once. Both the current save and the stage save get the "22_Cid"
 * switch, and either one being set skips the scene. Every step is shifted by the time left in the
 * current music harmony. Cid's talking states are also pulled earlier by verificationOffset. The
 * hero walks up to X 6900, Cid wakes, talks twice with pauses and goes idle, then the hero walks
 * right and glances back.
 */
using MelneTia.Core;
using MelneTia.Objects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Objects.GameObjects;

namespace MelneTia.Engine.Core
{
    class CutScene22CidBarbudo : Cutscene
    {
        private int offset;
        private Lever lever;
        private CidBarbudo cid;
        public CutScene22CidBarbudo(Rectangle area, string name) : base(area, name)
        {
            if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("22_Cid").value || Save.StageSave.saveInfo.globalSwitches.GetSwitch("22_Cid").value)
            {
                cutSceneEnded = true;
                return;
            }

            // Set at construction, so any later construction skips the scene, even if this one is
            // not played to its end.
            Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("22_Cid", true);
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("22_Cid", true);

            uint pos = 0;
            Music.MusicManager.Self.musicBaseChannel.getPosition(out pos, FMOD.TIMEUNIT.MS);
            // Time still to play in the harmony: duration 8000, channel at 5000 and entry at 2000
            // give 3000, so the walk runs from 3500 to 6500. No abs or verificationOffset is
            // applied here.
            offset = (int)(Music.MusicManager.Self.currentHarmony.duration - (pos - Music.MusicManager.Self.currentHarmony.entry_time));

            hero.Velocity.X = 0;

            cid = Scenes.Sandbox.Self.GetObjectByName<CidBarbudo>("Cid");

            // Each call queues one RIGHT step starting at 0 while the hero is left of X 6900.
            AddEvent(() => moveHero(), 500 + offset, 3500 + offset);
            AddEvent(() => cid.ChangeState("wakingUp"), offset);

            AddEvent(() => cid.ChangeState("talk"), 9536 - (int)Music.MusicManager.Self.verificationOffset + offset);
            AddEvent(() => cid.ChangeState("idleWokeUp"), 18344 - (int)Music.MusicManager.Self.verificationOffset + offset);
            AddEvent(() => cid.ChangeState("talk"), 27512 - (int)Music.MusicManager.Self.verificationOffset + offset);
            // With a verificationOffset of 100 this lands at 36422 + offset, before the plain
            // "idle" at 36500 + offset, which then replaces it.
            AddEvent(() => cid.ChangeState("idleWokeUp"), 36522 - (int)Music.MusicManager.Self.verificationOffset + offset);
            AddEvent(() => cid.ChangeState("idle"), 36500 + offset);

            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 36000 + offset, 37000 + offset));
            // The flip and unflip make the hero face the other way from 37200 to 38000.
            AddEvent(() => { hero.animation.flip = SpriteEffects.FlipHorizontally; }, 37200 + offset);
            AddEvent(() => { hero.animation.flip = SpriteEffects.None; }, 38000 + offset);
        }

        void moveHero()
        {
            if (hero.Position.X < 6900)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
            }
        }


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            uint pos = 0;
            Music.MusicManager.Self.musicBaseChannel.getPosition(out pos, FMOD.TIMEUNIT.MS);
        }
    }
}
