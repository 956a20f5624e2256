/*
 * Runs a one-time scripted scene with the shopkeeper, timed against the background music. It shows
 * three shop dialogue lines, plays a sound effect, fades a video overlay in and out, and sets
 * local switches. The constructor either ends the scene at once or schedules everything, and most
 * times are shifted by offset, the milliseconds left in the current music harmony. Update and Draw
 * drive and draw the video only between 13090 and 50000 ms past offset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Objects.GameObjects;
using MelneTia.Core;
using MelneTia.Objects.NPCs;
using MelneTia.Engine.Music;
using MelneTia.Engine;

namespace MelneTia.Engine.Core
{
    class CutSceneLagrimasDaMorena : Cutscene
    {
        /// <summary>
        /// Shift added to most event times; computed once in the constructor.
        /// </summary>
        private int offset;
        PrincesaEntreFases princesaEntreFases;

        /// <summary>
        /// Play is called on this static video on every update inside the overlay window.
        /// </summary>
        static public Video staticVideo;

        Shopkeeper2 shopkeeper;

        Textbox cutTextbox;

        public CutSceneLagrimasDaMorena(Rectangle area, string name) : base(area, name)
        {
            // Skipped when the happened-switch is set in either save or videos are off; both saves
            // are still marked, so later visits skip as well.
            if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("CutSceneLagrimasDaMorenaHappened").value || Save.StageSave.saveInfo.globalSwitches.GetSwitch("CutSceneLagrimasDaMorenaHappened").value || !Menu.LoadVideo)
            {
                Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("CutSceneLagrimasDaMorenaHappened", true);
                Save.StageSave.saveInfo.globalSwitches.SetSwitch("CutSceneLagrimasDaMorenaHappened", true);
                cutSceneEnded = true;
                return;
            }
            // Marked before anything is scheduled, so the scene plays only once even if it is
            // interrupted.
            Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("CutSceneLagrimasDaMorenaHappened", true);
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("CutSceneLagrimasDaMorenaHappened", true);

            SoundManager.CreateSound("fx_lagrimas", "Content/Sound/Level 0/fx_lagrimas.ogg");
            shopkeeper = Sandbox.Self.GetObjectByName<Shopkeeper2>("Shopkeeper2");

            // Always true here because the early return handles LoadVideo being false; the later
            // unchecked uses of princesaEntreFases rely on that.
            if (Menu.LoadVideo)
            {
                princesaEntreFases = new PrincesaEntreFases();
                princesaEntreFases.ignoreChange = true;
                princesaEntreFases.Start(new int[] { 1 });
            }

            uint pos;            
            MusicManager.Self.musicBaseChannel.getPosition(out pos, FMOD.TIMEUNIT.MS);
            // Example: harmony duration 8000, entry time 2000 and channel position 5000 give 8000
            // − (5000 − 2000) = 5000 ms until the harmony ends.
            offset = (int)(MusicManager.Self.currentHarmony.duration - (pos - MusicManager.Self.currentHarmony.entry_time));
            // Walks right for the first 2000 ms, not shifted by offset.
            AddEvent(moveHero, 0, 2000);

            // At 700 ms, not shifted by offset, so this state change can come before or after the
            // first line depending on offset.
            eventList.Add(new CutsceneEvent(() =>
            {
                shopkeeper.ChangeState("FakeAwake");

            }, 700));

            eventList.Add(new CutsceneEvent(() =>
            {
                // Each line's textbox is placed 130 units above the shopkeeper and then centered.
                cutTextbox = new Textbox(GetShopString("Lagrimas1"), "Left", false, 4);
                cutTextbox.Position = shopkeeper.Position;
                cutTextbox.Position.Y -= 130;
                cutTextbox.CenterTextbox();
                Sandbox.Self.AddObject(cutTextbox);

            }, offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                cutTextbox.disappearing = true;

            }, 6000 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                // cutTextbox holds one box at a time, so the first box, told to disappear at 6000,
                // is killed here 745 ms later before the second replaces it.
                cutTextbox.kill = true;
                
                cutTextbox = new Textbox(GetShopString("Lagrimas2"), "Left", false, 4);
                cutTextbox.Position = shopkeeper.Position;
                cutTextbox.Position.Y -= 130;
                cutTextbox.CenterTextbox();
                Sandbox.Self.AddObject(cutTextbox);

            }, 6745 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                cutTextbox.disappearing = true;

            }, 13090 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                SoundManager.PlaySceneSoundFX("fx_lagrimas");

            }, 16050 + offset));

            // From 13090 + offset the overlay alpha steps toward 2 by 0.005 per call; cinema bars
            // are hidden once it passes 1.
            AddEvent(() =>
            {
                princesaEntreFases.alphaControl = princesaEntreFases.alphaControl.StepTowards(2f, 0.005f);
                if(princesaEntreFases.alphaControl > 1.0f)
                    CutSceneManager.showCinemaBars = false;
            }, 13090 + offset, 23000 + offset);

            // From 43460 + offset the alpha steps back toward 0 by 0.007 per call and the bars
            // return; at 50000 + offset Update and Draw stop using the video.
            AddEvent(() =>
            {
                princesaEntreFases.alphaControl = princesaEntreFases.alphaControl.StepTowards(0, 0.007f);
                CutSceneManager.showCinemaBars = true;
            }, 43460 + offset, 50000 + offset);

            eventList.Add(new CutsceneEvent(() =>
            {
                SwitchManager.local.SetSwitch("canPlayCuckHeroi", true);

            }, 40000 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                // Kills the second box if it is still present before the third line is created.
                if(cutTextbox != null)
                    cutTextbox.kill = true;
                cutTextbox = new Textbox(GetShopString("Lagrimas3"), "Left", false, 4);
                cutTextbox.Position = shopkeeper.Position;
                cutTextbox.Position.Y -= 130;
                cutTextbox.CenterTextbox();
                Sandbox.Self.AddObject(cutTextbox);

            }, 67688 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                if(cutTextbox != null)
                    cutTextbox.disappearing = true;
                SwitchManager.local.SetSwitch("CanResetLoop", true);

            }, 72000 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                // Absolute 74000 ms, not shifted by offset.
                shopkeeper.ChangeState("sleepy");

            }, 74000));
        }

        /// <summary>
        /// Pushes right on each call until x reaches 2532; past that it queues nothing and the hero
        /// stands.
        /// </summary>
        private void moveHero()
        {
            if (hero.Position.X < 2532)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT));
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Uses the same window as Draw, so the overlay is updated exactly while it is drawn.
            if (cutsceneTime.TotalMilliseconds - offset > 13090 && cutsceneTime.TotalMilliseconds - offset < 50000)
            {
                staticVideo.Play();
                princesaEntreFases.Update(gameTime);
            }

            base.Update(gameTime);
        }
        public override void Draw(SpriteBatch sb)
        {
            base.Draw(sb);
            if (cutsceneTime.TotalMilliseconds - offset > 13090 && cutsceneTime.TotalMilliseconds - offset < 50000)
            {
                princesaEntreFases.DrawInGame(sb);
            }
        }

        string GetShopString(string name)
        {           
            return LanguageManager.GetShopString(name);
        }
    }
}
