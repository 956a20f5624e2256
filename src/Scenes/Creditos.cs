/*
 * Scrolls the end credits upward over music, then moves on to the next scene. Start uses the
 * static trueEnding flag to pick the long or short credits text, the speed, the line spacing and
 * the music. Update releases one text line, or a two-column pair, each time accumulated game time
 * passes a growing threshold. It applies #Color and #Mode directives as it reads them and moves
 * every live Credit. When the last line leaves the screen, or back is pressed, control fades both
 * music and text, and IntroEnd runs at zero.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BmFont;
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace MelneTia.Scenes
{
    class Creditos : SceneBase
    {
        private FontRenderer font;

        private bool exiting;

        private Channel cannal;

        /// <summary>
        /// lines holds the whole credits file. pos indexes the next line to read, threshold is the
        /// controlTime in milliseconds at which the next line is released, and interval is added to
        /// threshold after each release.
        /// </summary>
        private String[] lines;
        private int threshold, interval, pos;
        private List<Credit> listOfText;

        private TimeSpan controlTime;
        /// <summary>
        /// Fade factor running from 1 down to 0. It is the music volume and also scales every
        /// credit's color.
        /// </summary>
        private float control = 1f;

        private Color currentColor = Color.White;

        /// <summary>
        /// When true, text lines are read in pairs and shown as two columns that meet at the
        /// centre.
        /// </summary>
        private bool dualMode = false;

        /// <summary>
        /// Read in Start to choose the full credits. EndGame sets it false and TrueEndGame sets it
        /// true before creating this scene.
        /// </summary>
        public static bool trueEnding = false;

        public static bool goToPostCredits = false;

        float velocity;

        private int baseInterval;

        private bool watchedWorld10Prologue;

        public override void Start(params int[] parameters)
        {
            watchedWorld10Prologue = Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("watchedWorld10Prologue");

            if (trueEnding)
            {
                // Full credits use the text file with the current language prefix and scroll at
                // 0.3. Lines are released every 125 ms (1000 / 8), or every 62 ms while attack is
                // held (1000 / 16, integer division).
                lines = File.ReadAllLines("Content/Objects/creditos" + LanguageManager.GetCurrentLanguagePrefix(true) + ".txt", System.Text.Encoding.UTF8);

                velocity = 0.3f;
                baseInterval = 1000;
                goToPostCredits = false;
                SoundManager.CreateSound("video1", "Content/FinalDLC.ogg", FMOD.MODE._2D);
            }
            else
            {
                lines = File.ReadAllLines("Content/Objects/creditosShort" + LanguageManager.GetCurrentLanguagePrefix(true) + ".txt", System.Text.Encoding.UTF8);

                velocity = 0.12f;
                baseInterval = 3000;
                goToPostCredits = Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("played101");
                SoundManager.CreateSound("video1", "Content/Final.ogg", FMOD.MODE._2D);
            }

            font = new FontRenderer(FontLoader.Load(new StreamReader("Content/Fonts/iso8_16.fnt").BaseStream), Loader.LoadTexture("Fonts/iso8_16_0", Loader.ContentGroup.LEVEL));

            listOfText = new List<Credit>();

            controlTime = new TimeSpan(0);
            // Threshold starts one interval in, so the first line appears only after that much
            // game time.
            interval = baseInterval / 8;
            threshold = interval;
            dualMode = false;

            SoundManager.CreateSound("Unpause", "Content/Sound/Hud/Unpause.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.FinalRenderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);

            cannal = SoundManager.PlaySound("video1", false, ChannelGroupManager.SceneMusic);
        }

        public void IntroEnd()
        {
            if (trueEnding)
            {
                SceneManager.SetScene(new Logos());
            }
            else if (watchedWorld10Prologue)
            {
                SceneManager.SetScene(new Logos());
            }
            else
            {
                SceneManager.SetScene(new PostEndGame());
            }
        }

        public override void Update(GameTime gameTime)
        {
            controlTime = controlTime.Add(gameTime.ElapsedGameTime);

            // Interval is recomputed every update, so holding attack halves the spacing of lines
            // released from now on.
            if (!Controller.KeyDown(KeyAction.Command.ATTACK))
            {
                interval = baseInterval / 8;
            }
            else
            {
                interval = baseInterval / 16;
            }

            // At most one release happens per update. If controlTime has run several intervals
            // ahead, lines come out one per update until threshold catches up.
            if (controlTime.TotalMilliseconds > threshold)
            {
                bool exit = false;
                while(pos < lines.Count()){
                    var line = lines[pos];

                    // Any line containing # is a directive of the form #Name:Value. Unrecognised
                    // directives are consumed without effect.
                    if (line.Contains('#'))
                    {
                        var split = line.Split(':');

                        if (split[0] == "#Color" && split[1] == "Orange")
                        {
                            currentColor = Color.Orange;
                        }
                        else if (split[0] == "#Color" && split[1] == "White")
                        {
                            currentColor = Color.White;
                        }
                        else if (split[0] == "#Mode" && split[1] == "Dual")
                        {
                            dualMode = true;
                        }
                        else if (split[0] == "#Mode" && split[1] == "Single")
                        {
                            dualMode = false;
                        }

                        pos++;                        
                    }
                    else
                    {
                        if (!dualMode)
                        {
                            // Each credit starts at x 426, y 380 and is centred by default. An
                            // empty line becomes a blank spacer that still uses a release slot.
                            Credit creditText = new Credit() { text = line.Trim(), position = new Vector2(426, 380), color = currentColor, velocity = velocity };
                            // Only a single-mode line at the end of the file is flagged as last.
                            // That flag holds it at mid-screen and starts the exit when it scrolls
                            // off.
                            if (pos == lines.Count() - 1)
                            {
                                creditText.lastLine = true;
                            }
                            listOfText.Add(creditText);
                        }
                        else
                        {
                            // Left column: right-aligned at x 426 with two trailing spaces, so the
                            // pair leaves a gap at the centre.
                            Credit creditText = new Credit() { text = line.Trim()+"  ", position = new Vector2(426, 380), color = currentColor, align = FontRenderer.TextAlignment.Right, velocity = velocity };
                            listOfText.Add(creditText);

                            if (dualMode)
                            {
                                pos++;
                                line = lines[pos];

                                // If the following line is a directive, no right column is made
                                // and the pass ends with the left column only.
                                if (line.Contains('#'))
                                {
                                    break;
                                }
                                Credit creditText2 = new Credit() { text = "  " + line.Trim(), position = new Vector2(426, 380), color = currentColor, align = FontRenderer.TextAlignment.Left, velocity = velocity };
                                listOfText.Add(creditText2);
                            }
                        }
                        exit = true;
                    }

                    if (exit)
                    {
                        break;
                    }
                }
                
                threshold = threshold + interval;
                pos++;
            }

            // Moves every credit, then drops those above y −100. The i-- keeps the index on the
            // element that slid into the removed slot.
            for (int i = 0; i < listOfText.Count; i++)
            {
                listOfText[i].Update();
                if (listOfText[i].position.Y <= -100)
                {
                    if (listOfText[i].lastLine)
                    {
                        exiting = true;
                    }

                    listOfText.RemoveAt(i);
                    i--;
                }
            }        

            if (Controller.IsBackPressed())
            {
                exiting = true;
                SoundManager.PlaySound("Unpause", false, ChannelGroupManager.GlobalSound).setVolume(0.58f);
            }

            if (exiting)
            {
                // control drops 0.005 per update, so the fade from 1 takes 200 updates. IntroEnd
                // runs once control equals 0.
                control = control.StepTowards(0, 0.005f);
                cannal.setVolume(control);
                if (control == 0)
                {
                    IntroEnd();
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp);

            for (int i = 0; i < listOfText.Count; i++)
            {
                var credit = listOfText[i];
                // Positions pass through Point so text lands on whole pixels. The color is scaled
                // by control so the text fades with the music.
                font.DrawText(spriteBatch, credit.position.ToPoint().ToVector2(), credit.text, credit.color * control, credit.align);
            }

            spriteBatch.End();
        }

        public override void Terminate(bool releaseSounds, SceneBase nextScene)
        {
            base.Terminate(releaseSounds, nextScene);
        }
    }

    public class Credit
    {
        public String text;
        public Color color;
        public Vector2 position;
        public FontRenderer.TextAlignment align = FontRenderer.TextAlignment.Center;
        public bool lastLine;
        public float velocity;
        int timeToStayOnCenter = 600;

        /// <summary>
        /// Ordinary lines always move. The last line moves until y reaches 180 and then waits. The
        /// post-decrement tests the old value, so values 600 down to 1 fail and it moves again on
        /// the 601st waiting update.
        /// </summary>
        public void Update()
        {
            if (!lastLine)
            {
                MoveCredit();
            }
            else
            {
                if (position.Y > 180)
                {
                    MoveCredit();
                }
                else
                {
                    if (timeToStayOnCenter-- <= 0)
                    {
                        MoveCredit();
                    }
                }
            }
        }

        private void MoveCredit()
        {
            // Attack is read directly, so holding it doubles the step. For the full credits that
            // is 0.3 × 16 = 4.8 pixels per update instead of 2.4.
            if (!Controller.KeyDown(KeyAction.Command.ATTACK))
            {
                position.Y -= velocity * 8;
            }  
            else
            {
                position.Y -= velocity * 16;
            }
        }

    }
}
