/*
 * Runs the in-game pause menu: an opening animation, a list of resume, reset, options and exit,
 * and a closing animation. Update dispatches on currentState, and Draw renders the panel from the
 * same animated values. Opening widens a background strip, fades in its contents and slides HUD
 * boxes into it, and Close reverses this and calls TogglePause once everything is hidden. Options
 * and ConfirmExit hand input to InGameOptions and ConfirmBox. Reset or a confirmed exit raise
 * transitioningOut, after which Update ignores the menu and replaces the scene when drawAlpha
 * reaches 1.
 */
using BmFont;
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine;
using MelneTia.HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using Color = Microsoft.Xna.Framework.Color;

namespace MelneTia.Scenes
{
    internal class Pause : SceneBase
    {
        /// <summary>
        /// Phases of the menu. Update dispatches on this value, and ConfirmBox sets Open to leave
        /// the prompt.
        /// </summary>
        public enum State
        {
            Opening,
            Open,
            Close,
            Options,
            ConfirmExit
        }

        private Texture2D left;
        private Texture2D right;
        private Texture2D bg;

        /// <summary>
        /// Visible width in pixels of the background strip: 32 when folded, 392 when fully open.
        /// Draw crops bg to this width and centres it.
        /// </summary>
        private float opening = 32;

        private Texture2D stuff;

        private Object2D resumeBt;
        private Object2D resetBt;
        private Object2D optionsBt;
        private Object2D selection;

        private Object2D  corpo;

        private string resumeTxt;
        private string resetTxt;
        private string optionsTxt;
        private string exitTxt; 

        private Object2D exitBt;
        

        private Texture2D fireball;
        private Texture2D potionInvs;
        private Texture2D shieldUpgrade;
        private Texture2D dashUpgrade;
        private Texture2D doubleJump;
        private Texture2D gancho;
        private Texture2D bumerang;

        private FontRenderer font;
        private FontRenderer font2;

        /// <summary>
        /// Fade of the panel frame, used as a colour multiplier in Draw. It is eased toward 1.1 and
        /// -0.1 so the thresholds of 0.5 and 0 are actually reached.
        /// </summary>
        private float baseAlpha;

        /// <summary>
        /// Flipped only by TogglePause. The static isPaused mirrors it so code without this
        /// instance can read it.
        /// </summary>
        public bool paused = false;

        public static bool isPaused = false;

        private Vector2 _choicesPos;
        private Vector2 _resumePos;
        private Vector2 _resetPos;
        private Vector2 _optionsPos;
        private Vector2 _exitPos;
        private Vector2 _selectionPos;
        private Vector2 _noController;


        /// <summary>
        /// Vertical spacing between list entries, used for both the text rows and the highlight
        /// offset, so the two stay aligned.
        /// </summary>
        private int separation;

        private Color _txtColor;

        private string noControllerText;
        private Color strokeColor;
        /// <summary>
        /// True in world 0 stage 1. Navigation then skips the reset entry and Draw grays it.
        /// </summary>
        private bool resetBlocked;


        /// <summary>
        /// Order matters: the values serve as indices for wraparound navigation and as multiples of
        /// separation for the highlight.
        /// </summary>
        private enum MENUS
        {
            PLAY,
            RESET,
            OPTIONS,
            EXIT
        }
        /// <summary>
        /// Highlighted entry. Start does not reset it.
        /// </summary>
        MENUS atualOption = MENUS.PLAY;

        // Current state
        public State currentState = State.Opening;
        

        public override void Start(params int[] parameters)
        {
            left = Loader.LoadTexture("Pause/left", Loader.ContentGroup.LEVEL);
            right = Loader.LoadTexture("Pause/right", Loader.ContentGroup.LEVEL);
            bg = Loader.LoadTexture("Pause/bg", Loader.ContentGroup.LEVEL);

            stuff = Loader.LoadTexture("Pause/stuff", Loader.ContentGroup.LEVEL);

            paused = false;

            Skin skin = SkinManager.GetCurrentSkin();
            corpo = new Object2D(skin.BodyTexture);
            corpo.Position = new Vector2(293, 183);

            // ConfirmBox keeps this instance so it can set currentState back to Open or raise
            // transitioningOut.
            confirm = new ConfirmBox(this);
            options = new InGameOptions(this);
            options.Start();

            // The .fnt descriptions are read from disk by path, while the glyph textures go
            // through Loader.
            var stream = new StreamReader("Content/Fonts/iso8_16.fnt");
            font = new FontRenderer(FontLoader.Load(stream.BaseStream), Loader.LoadTexture("Fonts/iso8_16_0", Loader.ContentGroup.LEVEL));

            var stream2 = new StreamReader("Content/Fonts/c64_8.fnt");
            font2 = new FontRenderer(FontLoader.Load(stream2.BaseStream), Loader.LoadTexture("Fonts/c64_8_0", Loader.ContentGroup.HUD));
            

            resumeTxt = MelneTia.Engine.LanguageManager.GetHUDString("pause_resume");
            resetTxt = MelneTia.Engine.LanguageManager.GetHUDString("pause_reset");
            optionsTxt = MelneTia.Engine.LanguageManager.GetHUDString("pause_options");
            exitTxt = MelneTia.Engine.LanguageManager.GetHUDString("pause_exit");

            _txtColor = Color.White;

            separation = 20;

            // With separation 20 the entries sit at y 183, 203, 223 and 243. The highlight sits 8
            // px lower, at 191 plus 20 per entry.
            _choicesPos = new Vector2(424, 183);
            _selectionPos = _choicesPos + new Vector2(0, 8);
            _resumePos = _choicesPos;
            _resetPos = _choicesPos + new Vector2(0, separation);
            _optionsPos = _choicesPos + new Vector2(0, separation * 2);
            _exitPos = _choicesPos + new Vector2(0, separation * 3);

            strokeColor = new Color(18, 29, 57);


            // Only "English" gets the English text. Any other language gets the second string,
            // placed 9 px further right.
            if (LanguageManager.GetCurrentLanguage() == "English")
            {
                noControllerText = "Controller not connected";
                _noController = new Vector2(438, 90);
            }
            else
            {
                noControllerText = "Controle desconectado";
                _noController = new Vector2(447, 90);
            }

            resetBlocked = Sandbox.Self.currentWorld == 0 && Sandbox.Self.currentStage == 1;

            selection = new Object2D(Loader.LoadTexture("Pause/selecao", Loader.ContentGroup.LEVEL));
            selection.Position = _selectionPos;

            // Registers the named sounds that this menu and ConfirmBox later play by name.
            SoundManager.CreateSound("Nope", "Content/Sound/Hud/Nope.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Pause", "Content/Sound/Hud/Pause.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Unpause", "Content/Sound/Hud/Unpause.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Selection", "Content/Sound/Hud/Selection.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Confirm 1", "Content/Sound/Hud/Confirm 1.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Confirm 2", "Content/Sound/Hud/Confirm 2.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            baseAlpha = 0;

            fireball = Loader.LoadTexture("Pause/Icons/boladefogo", Loader.ContentGroup.LEVEL);
            potionInvs = Loader.LoadTexture("Pause/Icons/invencibilidade", Loader.ContentGroup.LEVEL);
            shieldUpgrade = Loader.LoadTexture("Pause/Icons/pergaminho1", Loader.ContentGroup.LEVEL);
            dashUpgrade = Loader.LoadTexture("Pause/Icons/pergaminho2", Loader.ContentGroup.LEVEL);
            doubleJump = Loader.LoadTexture("Pause/Icons/pergaminho3", Loader.ContentGroup.LEVEL);
            gancho = Loader.LoadTexture("Pause/Icons/gancho", Loader.ContentGroup.LEVEL);
            bumerang = Loader.LoadTexture("Pause/Icons/bestarangue", Loader.ContentGroup.LEVEL);

            // With drawAlpha at 0, DrawOverlay draws nothing and Update does not take the
            // scene-change path.
            transitioningIn = false;
            drawAlpha = 0;

            ControllToolTip.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            UpdateTransition();

            // While leaving, all menu input is ignored. The scene only switches on a frame where
            // drawAlpha is exactly 1.
            if(transitioningOut || drawAlpha == 1)
            {
                if(drawAlpha == 1)
                {
                    // Reset reloads the same world and stage at the current checkpoint. Leaving
                    // worlds 9, 10 or 11 goes to world 0 stage 1 at checkpoint 1, 3 or 4. Any
                    // other world records the hero's map position and opens Map.
                    if (reseting)
                    {
                        Sandbox.Self.nextWorld = Sandbox.Self.currentWorld;
                        Sandbox.Self.nextStage = Sandbox.Self.currentStage;
                        SceneManager.SetScene(new StageLoading(), false, false, Sandbox.Self.currentWorld, Sandbox.Self.currentStage, Sandbox.Self.checkPoint);
                    }
                    else if (Sandbox.Self.currentWorld == 9)
                    {
                        Sandbox.Self.nextWorld = 0;
                        Sandbox.Self.nextStage = 1;
                        SceneManager.SetScene(new StageLoading(), false, true, 0, 1, 1);

                    }
                    else if (Sandbox.Self.currentWorld == 10)
                    {
                        Sandbox.Self.nextWorld = 0;
                        Sandbox.Self.nextStage = 1;
                        Sandbox.Self.checkPoint = 3;

                        SceneManager.SetScene(new StageLoading(), false, true, 0, 1, 3);

                    }
                    else if (Sandbox.Self.currentWorld == 11)
                    {
                        Sandbox.Self.nextWorld = 0;
                        Sandbox.Self.nextStage = 1;
                        Sandbox.Self.checkPoint = 4;

                        SceneManager.SetScene(new StageLoading(), false, true, 0, 1, 4);

                    }
                    else
                    {
                    Save.CurrentSave.saveInfo.heroPosOnMap = Map.GetCurrentMapPos(Sandbox.Self.currentWorld);
                    SceneManager.SetScene(new Map(), false, true);
                    }
                }
                return;
            }

            switch (currentState)
            {
                case State.Opening:
                    UpdateOpening();
                    break;

                // Order within a frame: slide the HUD boxes, read navigation, move the highlight,
                // then act on select or back. A move and a select in the same frame therefore act
                // on the new entry.
                case State.Open:
                    UpdateOpen();
                    verifyOptionChange();
                    verifyOptionPosition();
                    verifyOptionSelection();
                    break;

                case State.Close:
                    UpdateClosing();
                    break;

                // The panel folds away behind the options screen. Because the state is not Close,
                // UpdateClosing never calls TogglePause here, so the game stays paused.
                case State.Options:
                    UpdateClosing();
                    options.Update(gameTime);
                    break;
                case State.ConfirmExit:
                    confirm.Update();
                    break;
            }
        }

        private void UpdateOpening()
        {
            // Each frame covers 10% of the gap to 1.1. From 0 it reaches 0.516 on the sixth frame,
            // which starts the widening.
            baseAlpha = MathHelper.Lerp(baseAlpha, 1.1f, 0.1f);

            if (baseAlpha >= 0.5)
            {
                // Easing toward 397 but clamping at 392 lets opening land exactly on 392, which
                // the state change below needs. Easing straight toward 392 would never reach it.
                opening = MathHelper.Lerp(opening, 397, 0.08f);
                opening = opening > 392 ? 392 : opening; 

                if (opening >= 380)
                {
                    // Contents fade in by 0.1 per frame, about ten frames from 0, while the HUD
                    // boxes slide into the panel.
                    stuffAlpha = ExtensionMethods.StepTowards(stuffAlpha, 1, 0.1f);
                    ScrollStuff();

                    if (stuffAlpha >= 1 && opening == 392)
                    {
                        currentState = State.Open;
                    }
                }
            }
        }

        private void ScrollStuff()
        {
            // Moves the heart, energy, note and token boxes 16 px per frame toward slots inside
            // the panel and keeps the life and music boxes shown. Their show counters are zeroed
            // on every call.
            GameHud hud = Sandbox.Self.hud;

            hud.heartBox.position = ExtensionMethods.StepTowards(hud.heartBox.position, new Vector2(484 + 13, 205), 16);
            hud.energyBox.position = ExtensionMethods.StepTowards(hud.energyBox.position, new Vector2(543 + 13, 205), 16);

            hud.noteBox.position = ExtensionMethods.StepTowards(hud.noteBox.position, new Vector2(484 + 13, 121), 16);


            hud.tokenBox.Position = ExtensionMethods.StepTowards(hud.tokenBox.Position, new Vector2(484 + 13, 162), 16);

            hud.lifeBox.Show();
            hud.musicBox.Show();

            hud.heartBox.showCounter = 0;
            hud.energyBox.showCounter = 0;
            hud.noteBox.showCounter = 0;
            hud.tokenBox.ShowCounter = 0;
        }

        private void ScrollOut()
        {
            GameHud hud = Sandbox.Self.hud;
            hud.lifeBox.showCounter = 0;
            hud.musicBox.showCounter = 0;
            // Targets are 358 px right of the slots used by ScrollStuff, approached at the same 16
            // px per frame.
            hud.heartBox.position = ExtensionMethods.StepTowards(hud.heartBox.position, new Vector2(842 + 13, 205), 16);
            hud.energyBox.position = ExtensionMethods.StepTowards(hud.energyBox.position, new Vector2(901 + 13, 205), 16);

            hud.noteBox.position = ExtensionMethods.StepTowards(hud.noteBox.position, new Vector2(842 + 13, 121), 16);

            hud.tokenBox.Position = ExtensionMethods.StepTowards(hud.tokenBox.Position, new Vector2(842 + 13, 162), 16);
        }

        private void UpdateOpen()
        {
            ScrollStuff();
        }

        private void UpdateClosing()
        {
            // Collapse order: contents fade at 0.1 per frame, then the strip narrows 17 px per
            // frame from 392 to 32 (22 frames). Once the strip is 180 or less, the frame fades
            // toward -0.1.
            ScrollOut();

            stuffAlpha = ExtensionMethods.StepTowards(stuffAlpha, 0, 0.1f);

            if (stuffAlpha <= 0)
            {
                opening = ExtensionMethods.StepTowards(opening, 32, 17);

                if (opening <= 180)
                {
                    baseAlpha = MathHelper.Lerp(baseAlpha, -0.1f, 0.1f);

                    // Only a real Close unpauses, because Options runs the same collapse without
                    // this step. It leaves opening at 32 and baseAlpha at or below 0, the starting
                    // values for the next opening.
                    if (currentState == State.Close && baseAlpha <= 0)
                    {
                        if (opening <= 32)
                        {
                            TogglePause();
                            currentState = State.Opening;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pauses or resumes the scene's sound and music channel groups and the controller tooltip
        /// along with the flag. _txtColor is only recomputed when pausing, graying the exit and
        /// reset text if the hero has died.
        /// </summary>
        public void TogglePause()
        {
            paused = !paused;
            isPaused = paused;

            if (paused)
            {
                SoundManager.PlaySound("Pause", false, ChannelGroupManager.GlobalSound).setVolume(0.58f);
                _txtColor = Sandbox.Self.HeroDied ? Color.Gray : Color.White;
            }

            ChannelGroupManager.SceneSound.setPaused(paused);
            ChannelGroupManager.SceneMusic.setPaused(paused);

            if (paused)
            {
                ControllToolTip.Show();
            }
            else
            {
                ControllToolTip.Hide();
            }
        }

        private void verifyOptionChange()
        {
            if (Controller.KeyPressed(KeyAction.Command.UP))
            {
                SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);

                // Up steps back with wraparound, so from PLAY it goes to EXIT (index 3). Landing
                // on a blocked RESET steps once more to PLAY. No second wrap is needed because
                // RESET is index 1.
                int ini = (int)atualOption;
                ini--;

                if (ini < 0)
                {
                    ini = Enum.GetValues(typeof(MENUS)).Length - 1;
                }

                atualOption = (MENUS)ini;

                if(atualOption == MENUS.RESET && resetBlocked)
                {
                    ini--;
                    atualOption = (MENUS)ini;
                }
            }

            if (Controller.KeyPressed(KeyAction.Command.DOWN))
            {
                SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);

                // Down mirrors this: EXIT wraps to PLAY, and from PLAY a blocked RESET is skipped
                // to OPTIONS.
                int ini = (int)atualOption;
                ini++;

                if (ini > Enum.GetValues(typeof(MENUS)).Length - 1)
                {
                    ini = 0; 
                }

                atualOption = (MENUS)ini;

                if (atualOption == MENUS.RESET && resetBlocked)
                {
                    ini++;
                    atualOption = (MENUS)ini;
                }
            }
        }

        private void verifyOptionPosition()
        {
            // The highlight sits the entry's index times separation below _selectionPos, keeping
            // it 8 px below that entry's text position.
            switch (atualOption)
            {
                case MENUS.PLAY:
                    selection.Position = _selectionPos;

                    break;

                case MENUS.RESET:
                    selection.Position = _selectionPos + new Vector2(0, separation);

                    break;

                case MENUS.OPTIONS:
                    selection.Position = _selectionPos + new Vector2(0, separation * 2);

                    break;

                case MENUS.EXIT:
                    selection.Position = _selectionPos + new Vector2(0, separation * 3);

                    break;
            }
        }

        private void verifyOptionSelection()
        {
                if (Controller.IsSelectPressed())
                {
                    switch (atualOption)
                    {
                        case MENUS.PLAY:
                            SoundManager.PlaySound("Unpause", false, ChannelGroupManager.GlobalSound).setVolume(0.58f);

                            currentState = State.Close;
                            break;

                        // A dead hero cannot reset. Otherwise scene audio resumes, sampler slot 1
                        // is set to PointClamp, and reseting makes Update reload the current stage
                        // when the transition ends.
                        case MENUS.RESET:
                            if (!Sandbox.Self.HeroDied)
                            {
                            ChannelGroupManager.SceneSound.setPaused(false);
                            ChannelGroupManager.SceneMusic.setPaused(false);
                           
                            HeroGame.Self.GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;

                            transitioningOut = true;
                            reseting = true;

                            ControllToolTip.Hide();

                                SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                            }
                            else
                            {
                                SoundManager.PlaySound("Nope", false, ChannelGroupManager.GlobalSound);
                            }
                            break;

                        case MENUS.OPTIONS:
                            options.Start();
                            currentState = State.Options;
                            SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                            break;

                        // A dead hero cannot exit either, and the Nope sound is the only feedback.
                        case MENUS.EXIT:
                            if (!Sandbox.Self.HeroDied)
                            {
                                SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound);
                                currentState = State.ConfirmExit;
                            }
                            else
                            {
                                SoundManager.PlaySound("Nope", false, ChannelGroupManager.GlobalSound);
                            }

                            break;
                    }
                }

                // Pause and back both close the menu the same way resume does.
                if (Controller.KeyPressed(KeyAction.Command.PAUSE) || Controller.IsBackPressed())
                {
                    currentState = State.Close;
                    SoundManager.PlaySound("Unpause", false, ChannelGroupManager.GlobalSound).setVolume(0.58f);
                }
            
        }

        public override void Draw(SpriteBatch spriteBatch)
        {

            // Draws only the leftmost opening pixels of bg, with x = 426 - opening/2 keeping the
            // strip centred. At 392 it spans x 230 to 622.
            spriteBatch.Draw(
                bg,
                new Vector2((float)(426 - (int)opening / 2), 70),
                new Rectangle(0, 0, (int)opening, 221),
                Color.White * baseAlpha
                );

            // The end pieces track the strip's edges. Fully open, left sits at x 208 and right at
            // x 614.
            spriteBatch.Draw(left, new Vector2((float)(404 - (int)opening / 2), 16), Color.White * baseAlpha);
            spriteBatch.Draw(right, new Vector2((float)(418 + (int)opening / 2), 16), Color.White * baseAlpha);

            spriteBatch.Draw(stuff, new Vector2(239, 92), Color.White * stuffAlpha);
            corpo.alpha = stuffAlpha;
            corpo.Draw(spriteBatch);

            selection.alpha = stuffAlpha;
            selection.Draw(spriteBatch);

            // Reset is gray when blocked. Otherwise it shares _txtColor with exit.
            Color a = resetBlocked ? Color.Gray : _txtColor;

            font.DrawText(spriteBatch, _resumePos, resumeTxt, Color.White * stuffAlpha, FontRenderer.TextAlignment.Center,0);
            font.DrawText(spriteBatch, _resetPos, resetTxt, a * stuffAlpha, FontRenderer.TextAlignment.Center,0);
            font.DrawText(spriteBatch, _optionsPos, optionsTxt, Color.White * stuffAlpha, FontRenderer.TextAlignment.Center,0);
            font.DrawText(spriteBatch, _exitPos, exitTxt, _txtColor * stuffAlpha, FontRenderer.TextAlignment.Center,0);


            // Item icons are read from StageSave rather than CurrentSave.
            if (Save.StageSave.saveInfo.hasFireball)
            {
                spriteBatch.Draw(fireball, new Vector2(363, 114), Color.White * stuffAlpha);
            }
            if (Save.StageSave.saveInfo.hasInvisPot)
            {
                spriteBatch.Draw(potionInvs, new Vector2(384, 93), Color.White * stuffAlpha);
            }
            if (Save.StageSave.saveInfo.hasShieldUpgrade)
            {
                spriteBatch.Draw(shieldUpgrade, new Vector2(384, 136), Color.White * stuffAlpha);
            }
            if (Save.StageSave.saveInfo.hasDash)
            {
                spriteBatch.Draw(dashUpgrade, new Vector2(405, 114), Color.White * stuffAlpha);
            }
            if (Save.StageSave.saveInfo.hasDoubleJump)
            {
                spriteBatch.Draw(doubleJump, new Vector2(426, 93), Color.White * stuffAlpha);
            }
            if (Save.StageSave.saveInfo.hasHookshot)
            {
                spriteBatch.Draw(gancho, new Vector2(426, 135), Color.White * stuffAlpha);
            }
            if (Save.StageSave.saveInfo.hasCrossbow)
            {
                spriteBatch.Draw(bumerang, new Vector2(447, 114), Color.White * stuffAlpha);
            }
            
        }

        public override void DrawOverlay(SpriteBatch spriteBatch)
        {
            if(drawAlpha == 0)
            {
                return;
            }
            // The overlay slides in from x -1800 as drawAlpha rises. At 0.5 it sits at -900, and
            // at 1 it starts at x 0.
            spriteBatch.Draw(lameTransition, new Vector2((int)(-1800 * (1 - drawAlpha)), 0), Color.White);
        }

        /// <summary>
        /// Tells the options screen through appearing whether it is active and draws the confirm
        /// prompt only in ConfirmExit.
        /// </summary>
        public void DrawOptions(SpriteBatch spriteBatch)
        {
            if (currentState == State.Options)
            {
                options.appearing = true;
                options.Draw(spriteBatch);
            }
            else
            {
                options.appearing = false;
            }

            if (currentState == State.ConfirmExit)
            {

                confirm.Draw(spriteBatch);
            }
        }

        public override void Terminate(bool releaseSounds, SceneBase nextScene)
        {
            base.Terminate(releaseSounds, nextScene);
        }

        /// <summary>
        /// Fade of the panel contents (stuff image, body, highlight, text and icons), from 0 hidden
        /// to 1 shown.
        /// </summary>
        private float stuffAlpha;

        private InGameOptions options;

        ConfirmBox confirm;

        /// <summary>
        /// Set only by the reset entry. It makes Update's scene change reload the current stage
        /// instead of leaving it.
        /// </summary>
        bool reseting = false;

    }
}
