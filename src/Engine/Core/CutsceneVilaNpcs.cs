/*
 * Runs a one-time village scene set to the music. The hero celebrates, walks in turn to the
 * blacksmith, Freddie and a woman, attacks near each and reacts, then walks off in a grayscale
 * fade. After that the princess video plays, or only its theme when videos are off, and the colour
 * returns. Most event times add offset, the remaining milliseconds of the current harmony clamped
 * to zero, and events from 122649 on also add offsetFix. The two villagers are repositioned and
 * locked in the constructor and unlocked in OnCutsceneEnd.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Engine.Core;
using MelneTia.Core;
using MelneTia.Objects;
using MelneTia.Objects.NPCs;
using MelneTia.Engine.Music;

namespace MelneTia.Engine.Core
{
    class CutSceneVilaNpcs : Cutscene    
    {
        int offset;
        MelneTia.Objects.GameObjects.Lever lever;

        Villager freddi;
        Villager Woman;
        Blacksmith blackmano;

        PrincesaEntreFases princesaEntreFases;
        Grayscale grayscaleShader;

        /// <summary>
        /// Extra 4000 ms added only to events from 122649 on, shifting the ending later relative to
        /// the earlier events.
        /// </summary>
        int offsetFix;
        /// <summary>
        /// Used for the alpha ramp in place of the video's alphaControl when LoadVideo is off; only
        /// its crossing of 1 matters, because that starts the theme.
        /// </summary>
        float fixAlphaControl;

        FMOD.Channel fixPrincesaChannel;

        static public Video staticVideo;
        public CutSceneVilaNpcs(Rectangle area, string name) : base(area, name)
        {
            // Skipped if either save already has the switch; unlike the shopkeeper scene, turning
            // videos off does not skip it.
            if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("CutSceneVilaNpcsHappenned").value || Save.StageSave.saveInfo.globalSwitches.GetSwitch("CutSceneVilaNpcsHappenned").value)
            {
                cutSceneEnded = true;
                return;
            }
            Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("CutSceneVilaNpcsHappenned", true);
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("CutSceneVilaNpcsHappenned", true);
            
            // With videos off, princesaEntreFases stays null; every later use of it sits inside a
            // Menu.LoadVideo check.
            if (Menu.LoadVideo)
            {
                princesaEntreFases = new PrincesaEntreFases();
                princesaEntreFases.ignoreChange = true;
                princesaEntreFases.Start(new int[] { 0 });
            }
            else
            {
                SoundManager.CreateSound("princesatheme", "Content/Sound/princesa/0princesa.ogg");
                fixAlphaControl = 0;
            }
            grayscaleShader = new Grayscale();
            blackmano = Sandbox.Self.GetObjectByName<Blacksmith>("Blacksmith");
            freddi = Sandbox.Self.GetObjectByName<Villager>("FreddieCUT");
            // Freddie is placed at 3312 and the woman at 4000 and both are locked; moveHero2,
            // moveHero25 and moveHero3 measure against these positions.
            freddi.Position.X = 3312;
            freddi.LockNPC();

            Woman = Sandbox.Self.GetObjectByName<Villager>("Woman");
            Woman.Position.X = 4000;
            Woman.LockNPC();

            uint pos;
            MusicManager.Self.musicBaseChannel.getPosition(out pos, FMOD.TIMEUNIT.MS);
            offset = (int)(MusicManager.Self.currentHarmony.duration - (pos - MusicManager.Self.currentHarmony.entry_time));
            // Clamped so that a channel position past the harmony's end cannot pull events before
            // their base times.
            if(offset < 0)
                offset = 0;
            // Stops horizontal motion and holds RIGHT for 0–280 ms, before offset applies.
            hero.Velocity.X = 0;
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0, 280));

            eventList.Add(new CutsceneEvent(() =>
            {
                hero.ChangeState("victory", true);

            }, 300 + offset));

            // Walks to x 2806 between 1200 and 10667 (plus offset); the attack at 10666 falls in
            // the window's last millisecond.
            AddEvent(moveHero, 1200 + offset, 10667 + offset);

            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 10666 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                hero.ChangeState("confuso", true);

            }, 17332 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                // If the blacksmith's t is set, it switches from appearing to disappearing two
                // seconds after the hero's confused reaction.
                if (blackmano.t != null)
                {
                    blackmano.t.appearing = false;
                    blackmano.t.disappearing = true;                    
                }

            }, 19332 + offset));

            // With Freddie at 3312, moveHero2 walks right past him to x 3432, then moveHero25
            // walks back left to 3354, ending beside him before the attack at 32001.
            AddEvent(moveHero2, 22532 + offset, 27856 + offset);
            AddEvent(moveHero25, 28856 + offset, 30538 + offset);

            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 32001 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                hero.ChangeState("confuso", true);

            }, 40668 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                if (freddi.textbox != null)
                {
                    freddi.textbox.appearing = false;
                    freddi.textbox.disappearing = true;
                }

            }, 42668 + offset));

            // moveHero3 stops 42 units short of the woman, at x 3958, before the attack at 53335.
            AddEvent(moveHero3, 45668 + offset, 51335 + offset);

            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 53335 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                hero.ChangeState("confuso", true);

            }, 64651 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                if (Woman.textbox != null)
                {
                    Woman.textbox.appearing = false;
                    Woman.textbox.disappearing = true;
                }

            }, 66651 + offset));
            

            // Set at 60002, before the hero's reaction to the woman at 64651; this list is not
            // written in time order.
            eventList.Add(new CutsceneEvent(() =>
            {
                SwitchManager.local.SetSwitch("canPlayMusicaTriste", true);
            }, 60002 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                // The shader is added once at 67151; its factor then rises by 0.001 per call until
                // 92649 and falls by 0.002 per call from 133591 to 141591, after which it is
                // removed.
                ShaderManager.preScalingShaders.Add(grayscaleShader);
                
            }, 67151 + offset));
            //HERO WALKS OUT OF SCREEN
            eventList.Add(new CutsceneEvent(() =>
            {                
                // Reasserted on every call from 67151 to 74616, so the walk state, facing and
                // speed 1.2 hold across the whole window.
                hero.ChangeState("andando_cabisbaixo_direita", false);
                hero.animation.flip = SpriteEffects.None;
                hero.Velocity.X = 1.2f;

            }, 67151 + offset, 74616 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                grayscaleShader.SetFactor(grayscaleShader.GetFactor() + 0.001f);

            }, 67151 + offset, 92649 + offset));
                       
            eventList.Add(new CutsceneEvent(() =>
            {
                // Between 79649 and 83649 the hero switches to desoladoIn and stops once x reaches
                // 5024 (4880 + 144).
                if(hero.Position.X >= 4880 + 144)
                {
                    hero.ChangeState("desoladoIn", false);
                    hero.Velocity.X = 0;
                }

            }, 79649 + offset , 83649 + offset));

            // Assigned here, so only the events below include it.
            offsetFix = 4000;
            AddEvent(() => { 

                // From 95615 to 105615, with video each call plays the static video and raises
                // alphaControl toward 2 by 0.005; past 1 it hides the cinema bars and restarts the
                // princess theme whenever its channel has stopped. Without video the same ramp
                // runs on fixAlphaControl and only the theme plays, on fixPrincesaChannel.
                if(Menu.LoadVideo)
                {                
                    staticVideo.Play();
                    princesaEntreFases.alphaControl = princesaEntreFases.alphaControl.StepTowards(2f, 0.005f);
                    if (princesaEntreFases.alphaControl > 1.0f)
                    {
                        CutSceneManager.showCinemaBars = false;
                        if (SoundManager.ChannellStopped(princesaEntreFases.themeChannel))
                        {
                            princesaEntreFases.themeChannel = SoundManager.PlaySound("princesatheme", false, ChannelGroupManager.SceneMusic);
                        }
                    }
                }
                else
                {
                    fixAlphaControl = fixAlphaControl.StepTowards(2, 0.005f);
                    if (fixAlphaControl > 1.0f)
                    {
                        if(SoundManager.ChannellStopped(fixPrincesaChannel))
                            fixPrincesaChannel = SoundManager.PlaySound("princesatheme",false, ChannelGroupManager.SceneMusic);
                    }
                }

            }, 95615 + offset, 105615 + offset);

            AddEvent(() =>
            {
                // The video fades out from 127649 to 133591 (plus offset), ending with the
                // Update/Draw window at 129591 + offsetFix.
                if (Menu.LoadVideo)
                {
                    princesaEntreFases.alphaControl = princesaEntreFases.alphaControl.StepTowards(0, 0.007f);
                    CutSceneManager.showCinemaBars = true;
                }
            }, 123649 + offsetFix + offset, 129591 + offsetFix + offset);

            eventList.Add(new CutsceneEvent(() =>
            {
                // Set at 126649, a second before the fade-out begins.
                SwitchManager.local.SetSwitch("canPlayCutPartFeliz", true);
            }, 122649 + offsetFix + offset));

            eventList.Add(new CutsceneEvent(() =>
            {                
                // At 134591 the hero leaves the desolado state, and one second later turns to face
                // left.
                hero.ChangeState("desoladoOut", false);
                hero.Velocity.X = 0;
            }, 130591 + offsetFix + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                hero.animation.flip = SpriteEffects.FlipHorizontally;
            }, 131591 + offsetFix + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                grayscaleShader.SetFactor(grayscaleShader.GetFactor() - 0.002f);                
            }, 129591 + offsetFix + offset, 137591 + offsetFix + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                // Removed at 141591 whatever factor the shader has reached.
                ShaderManager.preScalingShaders.Remove(grayscaleShader);

            }, 137591 + offsetFix + offset));
        }
        /// <summary>
        /// Pushes right on each call until x reaches 2806.
        /// </summary>
        private void moveHero()
        {
            if (hero.Position.X < 2806)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT));
            }
        }

        private void moveHero2()
        {
            if (hero.Position.X < freddi.Position.X + 120)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT));
            }
        }

        private void moveHero25()
        {
            if (hero.Position.X > freddi.Position.X + 42)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT));
            }
        }

        private void moveHero3()
        {
            if (hero.Position.X < Woman.Position.X - 42)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT));
            }
        }

        public override void Update(GameTime gameTime)
        {
            // The video is updated only with LoadVideo on and between 95615 and 133591 ms past
            // offset, the same window Draw uses.
            if (Menu.LoadVideo && cutsceneTime.TotalMilliseconds - offset > 95615 && cutsceneTime.TotalMilliseconds - offset < 129591 + offsetFix)
            {
                princesaEntreFases.Update(gameTime);
            }
            base.Update(gameTime);
        }
        public override void Draw(SpriteBatch sb)
        {
            base.Draw(sb);
            if (Menu.LoadVideo && cutsceneTime.TotalMilliseconds - offset > 95615 && cutsceneTime.TotalMilliseconds - offset < 129591 + offsetFix)
            {
                princesaEntreFases.DrawInGame(sb);
            }
        }

        /// <summary>
        /// Woman and freddi stay null when the constructor returned early, so each is checked
        /// before unlocking; the base end logic runs afterwards.
        /// </summary>
        public override void OnCutsceneEnd()
        {
            if (Woman != null)
            {
                Woman.UnlockNPC();
            }
            if (freddi != null)
            {
                freddi.UnlockNPC();
            }
            base.OnCutsceneEnd();
        }
    }
}
