/*
 * Runs the one-time meeting with Cid, timed against the music. Every cue is shifted by the time
 * left in the current harmony section, so the action starts when that section ends. The hero hops,
 * is walked up to Cid, and then Cid alternates between talking and idling. After that the hero
 * hops again, attacks with extra hits for each combo owned, and jump-walks right. A global switch
 * written to both the current and the stage save stops the scene from playing twice.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Diagnostics;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.NPCs;
using MelneTia.Objects.GameObjects;
using MelneTia.Core;
using MelneTia.Engine.Music;

namespace MelneTia.Engine.Core
{
    class CutScene91CidBarbudo : Cutscene
    {
        int offset;
        CidBarbudo cid;
        Lever lever;

        public CutScene91CidBarbudo(Rectangle area, string name)
            : base(area, name)
        {
            cid = Scenes.Sandbox.Self.GetObjectByName<CidBarbudo>("Cid");

            try
            {
                // If either save already has the switch, the scene ends at once. If reading the
                // switches throws, the error is logged and the scene plays as though it had not
                // been seen.
                if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("91_Cid").value || Save.StageSave.saveInfo.globalSwitches.GetSwitch("91_Cid").value)
                {
                    cutSceneEnded = true;
                    return;
                }
            }
            catch
            {
                Trace.WriteLine("DEU ERRO VERIFICANDO OS SWITCHES");
            }
            Trace.WriteLine("CutScene91CidBarbudo VERIFIED SWITCHES");
            // Both saves are marked before anything plays, so a later construction of this scene
            // takes the early return above.
            Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("91_Cid", true);
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("91_Cid", true);
            Trace.WriteLine("CutScene91CidBarbudo SET SWITCHES");

            uint current = 0;
            MusicManager.Self.musicBaseChannel.getPosition(out current, FMOD.TIMEUNIT.MS);

            // This is the number of milliseconds left in the current harmony section. Example:
            // duration 12000, entry 30000 and position 35000 give 12000 - (35000 - 30000) = 7000.
            offset = (int)(MusicManager.Self.currentHarmony.duration - (current - MusicManager.Self.currentHarmony.entry_time));

            Trace.WriteLine("CutScene91CidBarbudo CALCULATED OFFSET");

            hero.Velocity.X = 0;

            Trace.WriteLine("CutScene91CidBarbudo GOT CID");

            Trace.WriteLine("CutScene91CidBarbudo INIT CUTSCENE");
            eventList.Add(new CutsceneEvent(() =>
            {
                // The camera tween factor drops to 0 here with a small upward push on the hero.
                // One second later it returns to 0.045.
                Scenes.Sandbox.Self.camera.tweenFactor = 0.0f;
                hero.Velocity.Y = -2;
            }, offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                Scenes.Sandbox.Self.camera.tweenFactor = 0.045f;
            }, offset + 1000));

            // Between 6 and 12 s after the offset, the hero is walked right toward Cid.
            AddEvent(moveHero, offset + 6000, offset + 12000);

            AddEvent(() =>
            {
                cid.ChangeState("idleWokeUp");
            }, offset);

            AddEvent(() =>
            {
                cid.ChangeState("talk");
            }, offset + 13387);

            AddEvent(() =>
            {
                cid.ChangeState("idleWokeUp");
            }, offset + 24774);

            AddEvent(() =>
            {
                cid.ChangeState("talk");
            }, offset + 37161);

            AddEvent(() =>
            {
                cid.ChangeState("idleWokeUp");
            }, offset + 49948);

            eventList.Add(new CutsceneEvent(() =>
            {
                Scenes.Sandbox.Self.camera.tweenFactor = 0.0f;
                hero.Velocity.Y = -2;
            }, offset + 50548));

            eventList.Add(new CutsceneEvent(() =>
            {
                Scenes.Sandbox.Self.camera.tweenFactor = 0.045f;
            }, offset + 51548));

            // The first attack is always added. A second hit 500 ms later and a third hit 700 ms
            // after the first are added only if the stage save has the matching combo.
            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 52948 + offset));
            if (Save.StageSave.saveInfo.hasCombo)
                commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 53448 + offset));
            if (Save.StageSave.saveInfo.hasSecondCombo)
                commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 53648 + offset));
            
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 55548 + offset, 57548 + offset));
            // The jump starts one second into the two-second walk right, and both end at the same
            // moment.
            commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, 56548 + offset, 57548 + offset));
            Trace.WriteLine("CutScene91CidBarbudo PIROCA");

        }

        void moveHero()
        {

            // The hero keeps receiving an immediate RIGHT command while more than 84 units left of
            // Cid. Example: with Cid at X 1000, the commands stop once the hero reaches X 916.
            if (hero.Position.X < cid.Position.X - 84)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void OnCutsceneEnd()
        {
            // Cid is returned to idle unless the idle animation is already playing.
            if (cid.animation.currentAnimation.name != "idle")
                cid.ChangeState("idle");
            base.OnCutsceneEnd();
        }
    }
}
