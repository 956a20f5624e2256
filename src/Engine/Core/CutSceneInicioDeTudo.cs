/*
 * Plays the opening cutscene: a pre-rendered video overlay runs while the hero is held in place
 * asleep, a white flash covers the cut back to gameplay, and then timed events and injected input
 * walk the hero out of the house and to the right. Almost every timestamp is videoLenght plus an
 * offset, so changing that one length shifts the whole post-video sequence together. The
 * constructor registers blur and grayscale shaders at zero strength, and SetShaders ramps them and
 * the HUD logo in near the end. Update and Draw only touch the video object while cutscene time is
 * under videoLenght + 5000.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Core;
using MelneTia.Objects.GameObjects;

namespace MelneTia.Engine.Core
{
    class CutSceneInicioDeTudo : Cutscene
    {
        PrincesaEntreFases princesaEntreFases;
        bool gotOutofHome;
        /// <summary>
        /// Video duration in milliseconds (45100); later times are offsets from it, e.g. the flash
        /// peaks at 45100 + 2800 = 47900 ms.
        /// </summary>
        int videoLenght;
        private GBlur blur;
        private Grayscale grayscale;

        /// <summary>
        /// Full-screen white overlay, scaled 4x from the top-left origin and drawn last in Draw so
        /// it covers both the level and the video.
        /// </summary>
        Object2D branco;
        Object2D logo;
        public CutSceneInicioDeTudo(Rectangle area, string name)
            : base(area, name) {
            ShowCinemaBars = false;
            
            blur = new GBlur();
            blur.Progress = 0f;
            ShaderManager.preScalingShaders.Add(blur);

            branco = new Object2D(Loader.LoadTexture("Objects/branco", Loader.ContentGroup.LEVEL));
            branco.Position = new Vector2(0, 0);
            branco.Scale = Vector2.One * 4;
            branco.alpha = 0f;
            branco.setOrigin(0, 0);

            grayscale = new Grayscale();
            grayscale.SetFactor(0);
            ShaderManager.preScalingShaders.Add(grayscale);

            // Without video the princess object stays null, so every event that touches it checks
            // for null first.
            if (Menu.LoadVideo)
            {
                princesaEntreFases = new PrincesaEntreFases();
                princesaEntreFases.ignoreChange = true;
                princesaEntreFases.Start(new int[]{99});
                princesaEntreFases.alphaControl = 1.0f;

                CutSceneManager.showCinemaBars = false;

                Sandbox.DrawHud = false;                
            }

            hero.ChangeState("dormindo", false);
            hero.ApplyGravity = false;

            videoLenght = 45100;

            logo = new Object2D(Loader.LoadLanguageDependentTexture("Objects/logo", Loader.ContentGroup.LEVEL));
            logo.Position = new Vector2(0, 0);
            logo.alpha = 0f;
            logo.setOrigin(0, 0);

            // For the first 5000 ms the video's alpha steps from 1.0 toward 2 by 0.005 per call.
            AddEvent(() =>{
                if (princesaEntreFases != null)
                    princesaEntreFases.alphaControl = princesaEntreFases.alphaControl.StepTowards(2f, 0.005f);
            }, 0, 5000);

            // At 47900 ms the video is hidden at once, at the moment the white flash is at full
            // strength.
            AddEvent(() =>
            {
                if (princesaEntreFases != null)
                    princesaEntreFases.alphaControl = 0f;
            }, videoLenght + 2800);

            // Fades the white in over the 166 ms before the cut (47734–47900); at 0.109 per call
            // it needs about ten calls to reach 1.
            AddEvent(() =>
            {
                branco.alpha = branco.alpha.StepTowards(1f, 0.109f);
            }, videoLenght + 2800 - 166 , videoLenght + 2800);

            // Fades the white back out over the following 166 ms (47900–48066).
            AddEvent(() =>
            {
                branco.alpha = branco.alpha.StepTowards(0f, 0.109f);
            }, videoLenght + 2800, videoLenght + 2800 + 166);

            // Pins the hero to the bed position on every call until 48074 ms, just after the flash
            // clears, so nothing moves the hero during the video.
            AddEvent(HeroDormindo, 0, videoLenght + 2974);

            // At 48240 ms the hero jumps out with gravity re-enabled; gravity was off from the
            // constructor until now.
            AddEvent(() =>
            {
                hero.ChangeState("jump", false);
                hero.Velocity = new Vector2(4f, -4f);
                hero.ApplyGravity = true;
            }, videoLenght + 3140);

            // Pushes right only while airborne, from 48240 to 49040 ms, so the jump carries
            // forward and the push stops on landing.
            AddEvent(() =>
            {
                if(!hero.OnGround)
                {
                    commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT));  
                }
            }, videoLenght + 3140, videoLenght + 3940);


            // Runs between 49040 and 49174 ms and zeroes horizontal velocity, ending the jump's
            // drift.
            eventList.Add(new CutsceneEvent(NegandoFrio, videoLenght + 3940, videoLenght + 4074));

            AddEvent(() =>
            {
                hero.ChangeState("idle", false);
            }, videoLenght + 4266);

            // Faces left at 50100 ms and right again at 50900 ms.
            AddEvent(() =>
            {
                hero.animation.flip = SpriteEffects.FlipHorizontally;
            }, videoLenght + (5000));

            AddEvent(() =>
            {
                hero.animation.flip = SpriteEffects.None;
            }, videoLenght + (5800));

            // moveHero1 walks to the door from 51600 to 53100 ms; moveHero2 then holds right from
            // 53308 ms to an absolute 80000 ms, which is not offset by videoLenght.
            AddEvent(moveHero1, videoLenght + (6500), videoLenght + (8000));
            AddEvent(moveHero2, videoLenght + (8208), 80000);

            // Three timed jump presses during the walk: 64005–65025, 67507–68170 and 69054–69938
            // ms.
            commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, videoLenght + (18905), videoLenght + (19925)));
            commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, videoLenght + (22407), videoLenght + (23070)));
            commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, videoLenght + (23954), videoLenght + (24838)));
            // Terminates the video at 69938 ms, long after Update and Draw stopped using it at
            // 50100 ms.
            AddEvent(() =>
            {                
                if (princesaEntreFases != null)
                    princesaEntreFases.Terminate(false);
            }, videoLenght + (24838));

            // Polled for the whole 0–80000 ms span; the time checks inside SetShaders decide when
            // it acts.
            AddEvent(SetShaders, 0, 80000);
        }

        /// <summary>
        /// Walks right until x reaches 462, then presses UP once; gotOutofHome turns every later
        /// call in the window into a no-op so UP is not repeated.
        /// </summary>
        private void moveHero1()
        {
            if (gotOutofHome)
                return;

            if (hero.Position.X < 462)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT));
            }
            else
            {
                gotOutofHome = true;
                commandList.Add(new CutsceneCommand(KeyAction.Command.UP));
            }
        }

        private void moveHero2()
        {            
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT));
        }

        private void NegandoFrio()
        {
            hero.ChangeState("negando_frio", false);
            hero.Velocity.X = 0;
            hero.ApplyGravity = true;
        }

        public void HeroDormindo()
        {
            hero.Position = new Vector2(310, 560);            
        }      

        public override void Update(GameTime gameTime)
        {
            if (princesaEntreFases != null && cutsceneTime.TotalMilliseconds < videoLenght + 5000)
            {
                princesaEntreFases.Update(gameTime);
            }
            base.Update(gameTime);
        }
        private void SetShaders()
        {
            // Starts at 64081 ms (videoLenght + 18981), just after the first scripted jump; blur
            // goes toward 1.43/1.43/0.85 on R/G/B and grayscale toward 0.5.
            if (cutsceneTime.TotalMilliseconds - videoLenght > 18981)
            {
                blur.Progress = blur.Progress.StepTowards(1f, 0.008f);
                blur.R = blur.R.StepTowards(1.43f, 0.0014f);
                blur.G = blur.G.StepTowards(1.43f, 0.0014f);
                blur.B = blur.B.StepTowards(0.85f, 0.0014f);
                grayscale.SetFactor(grayscale.GetFactor().StepTowards(0.5f, 0.003f));
            }

            if (cutsceneTime.TotalMilliseconds - videoLenght > 19981)
            {
                // Starts at 65081 ms and closes 1% of the remaining gap per call, so alpha nears 1
                // without reaching it: after 100 calls it is 1 − 0.99^100 ≈ 0.63.
                logo.alpha = MathHelper.Lerp(logo.alpha, 1f, 0.01f);
            }
        }
        /// <summary>
        /// Draw order matters: level first, then the video, then the white overlay on top of both.
        /// </summary>
        public override void Draw(SpriteBatch sb)
        {
            base.Draw(sb);
            if (princesaEntreFases != null && cutsceneTime.TotalMilliseconds < videoLenght + 5000)
            {
                princesaEntreFases.DrawInGame(sb);
            }
            branco.Draw(sb);
        }

        public override void DrawInHUD(SpriteBatch sb)
        {
            // The logo is drawn before the base HUD, so the base HUD content lands over it.
            logo.Draw(sb);
            base.DrawInHUD(sb);
        }
    }
}
