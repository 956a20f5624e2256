/*
 * Plays the ending after the Golimar boss falls. The base music resumes while the boss music
 * pauses, and the boss is set to its defeated state. The hero walks in steps while the ambient
 * colour and a point light between hero and princess darken in stages. Then an end video is shown.
 * Update eases the ambient colour, light range and light intensity toward targets that the timed
 * events change. Ending the cutscene records the act and world as beaten and sets nextWorld.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Core;
using MelneTia.Objects;
using MelneTia.Scenes;
using MelneTia.Engine.Music;
using MelneTia.Objects.Events;
using MelneTia.Core;
using static MelneTia.Core.Animation;
using MelneTia.Objects.LightSources;

namespace MelneTia.Engine.Core
{
    class CutScene93MorteGatoso : Cutscene
    {
        PrincesaZumbie princesa;
        /// <summary>
        /// Fade progress from 0 to 100. It is reset by SetAmbientColor and raised by addition each
        /// Update until it reaches 100.
        /// </summary>
        int changeCounter;
        Color initialColor;
        Color targetColor;
        /// <summary>
        /// Step for changeCounter. At 1 a colour fade takes 100 updates; from 48686 it is 2, so a
        /// fade takes 50.
        /// </summary>
        int addition;
        /// <summary>
        /// Static, and read directly in the constructor, so it must hold the boss before this
        /// cutscene is built. OnCutsceneEnd sets it back to null.
        /// </summary>
        public static GatosoBoss gatoso;
        PointLight cutLight;
        float desiredCutLightRange;
        float desiredCutLightIntensity;
        VideoEndDLCMortos videoEnd;
        /// <summary>
        /// While false, the video is neither updated nor drawn. It is only true between 59886 and
        /// 70886.
        /// </summary>
        bool updateVideo;

        public CutScene93MorteGatoso(Rectangle area, string name) : base(area, name)
        {
            addition = 1;
            videoEnd = new VideoEndDLCMortos();
            // The video is started at construction. Its frames only advance once StartVideo sets
            // updateVideo.
            videoEnd.Start();
            princesa = Sandbox.Self.GetObjectByName<PrincesaZumbie>("PrincesaZumbie");

            cutLight = Sandbox.Self.GetObjectByName<PointLight>("PointLightCut");
            desiredCutLightRange = 470;
            // The intensity target starts at the light's current intensity, so nothing changes
            // until the 59086 event sets it to 0.
            desiredCutLightIntensity = cutLight.lightIntensity;
            cutLight.intensityVariance = 0.04f;

            hero.Position.X = 8704 + 80;

            gatoso.Position.X = 8960;
            gatoso.gatoPosition = GatosoBoss.GatoPosition.ON_GROUND;
            gatoso.gatoDirection = GatosoBoss.GatoDirection.CLOCKWISE;
            gatoso.flipHorizontal = false;
            hero.animation.flip = SpriteEffects.None;

            gatoso.ChangeState("idle_cutscene", true);

            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 120));

            AddEvent(FlashScreenBig, 0);
            AddEvent(ChangeMusic, 0);
            AddEvent(ViraPrincesa, 0);
            AddEvent(UnlockCamera, 0);

            AddEvent(AddSparkle, 1300);


            AddEvent(KillGatoso, 2000);
            AddEvent(() => {
            }, 17350);

            // Starting and target colours both equal the current ambient, so Update's Lerp holds
            // the colour until the first SetAmbientColor.
            initialColor = targetColor = Sandbox.Self.lighting.AmbientColor;
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 16086, 16700));
            AddEvent(() =>
            {
                cutLight.deactivate = false;
                SetAmbientColor(new Color(200, 160, 160, 255));
            }, 16086);

            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 24186));
            // Extra attack inputs are queued only if the save has the first or second combo, so
            // the hero plays the full combo the player owns.
            if (Save.StageSave.saveInfo.hasCombo)
                commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 24386));
            if (Save.StageSave.saveInfo.hasSecondCombo)
                commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 24586));

            AddEvent(() =>
            {
                gatoso.ChangeState("gato_correndo", true);
                gatoso.Velocity.X = 3;
                gatoso.gatoDirection = GatosoBoss.GatoDirection.ANTICLOCKWISE;

            }, 24586);

            AddEvent(() =>
            {
                desiredCutLightRange = 370;

                SetAmbientColor(new Color(140, 100, 100, 255));
            }, 34186);
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 34186, 34686));

            AddEvent(() =>
            {
                desiredCutLightRange = 300;
                SetAmbientColor(new Color(120, 80, 80, 255));
            }, 42186);
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 42186, 42686));

            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 46186, 46586));

            AddEvent(() =>
            {
                princesa.anim.SetAnimation("idle", false);
                // Doubles the fade speed for this stage and every later colour change.
                addition = 2;
                desiredCutLightRange = 150;
                SetAmbientColor(new Color(80, 30, 30, 255));
            }, 48686);

            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 48686, 49086));

            AddEvent(() =>
            {
                princesa.grade.SetAnimation("opening", false);

            }, 51686);

            AddEvent(() =>
            {
                princesa.anim.SetAnimation("doTheThing", false);


            }, 58086);
            AddEvent(() =>
            {
                hero.ChangeState("assustado2", false);

            }, 58586);

            AddEvent(assustaHeroi, 58586, 62086);

            AddEvent(() =>
            {
                SetAmbientColor(new Color(0,0,0,255));
                desiredCutLightIntensity = 0;
            }, 59086);


            AddEvent(() =>
            {
                SetAmbientColor(new Color(0, 0, 0, 255));
                desiredCutLightIntensity = 0;
            }, 59086);

            AddEvent(StartVideo, 59886);

            AddEvent(EndVideo, 70886);



        }

        void StartVideo()
        {
            updateVideo = true;
        }
        void EndVideo()
        {
            updateVideo = false;
        }

        void assustaHeroi()
        {
            if (hero.animation.timeCounter > 40)
            {
                hero.animation.timeCounter = 40;
            }
        }

        void ViraPrincesa()
        {
            princesa.anim.flip = SpriteEffects.FlipHorizontally;
        }
        void ChangeMusic()
        {
            MusicManager.Self.musicBaseChannel.setVolume(1);
            MusicManager.Self.musicBaseChannel.setPosition(126000, FMOD.TIMEUNIT.MS);
            MusicManager.Self.musicBaseChannel.setPaused(false);
            gatoso.bossMusic.setPaused(true);
        }

        void UnlockCamera()
        {
            Sandbox.Self.GetObjectByName<CameraArea>("CameraBossGatoso").Trigger();
            Sandbox.Self.GetObjectByName<CameraArea>("CameraBossGatosoCut").Trigger();


        }

        void FlashScreenBig()
        {
            ScreenFlash flash = new ScreenFlash(90, 0.01f);
            Sandbox.Self.AddObject(flash);
        }
        void AddSparkle()
        {
            // Sparkles fill the camera bounds raised by 300 and stretched by 150. Bounds at Y 0
            // with height 720 become Y -300 with height 870, covering -300 to 570.
            Rectangle cameraArea = Sandbox.Self.camera.GetCameraBounds();
            cameraArea.Y -= 300;
            cameraArea.Height += 150;
            for (int i = 0; i < 256; i++)
            {
                AnimatedParticle spark = new AnimatedParticle(Loader.LoadTexture("Particles/sparkle" + RNG.NextInt(1, 4).ToString(), Loader.ContentGroup.LEVEL), RNG.NextVector2(cameraArea), 2, 6, LoopType.InfiniteLoop);
                // Alpha starts above 1 and decays by 0.01, so the sparkles stay at full opacity
                // for a while before fading.
                spark.alpha = 2.5f;
                spark.alphaDecay = 0.01f;
                // A positive Y velocity between 0.65 and 2 makes each sparkle drift down the
                // screen.
                spark.velocity.Y = RNG.NextFloat(0.65f, 2f);
                Sandbox.Self.particleLayers[RNG.NextInt(0, 4)].AddSimpleParticle(spark);
            }
        }
        void KillGatoso()
        {
            gatoso.ChangeState("derrotado", true);
        }

        void SetAmbientColor(Color targetColor)
        {
            changeCounter = 0;
            // The new fade begins at the colour actually on screen, so starting a fade during
            // another one causes no jump.
            initialColor = Sandbox.Self.lighting.AmbientColor;
            this.targetColor = targetColor;
        }

        public override void Update(GameTime gameTime)
        {
            // The colour is set before changeCounter grows, so the first frame after
            // SetAmbientColor shows initialColor exactly.
            Sandbox.Self.lighting.AmbientColor = Color.Lerp(initialColor, targetColor, changeCounter / 100f);

            // Centres on the midpoint between hero and princess, then shifts up and left by
            // lightRange on both axes. The offset changes as the range eases.
            cutLight.Position = Vector2.Lerp(hero.Position, princesa.Position, 0.5f) - new Vector2(cutLight.lightRange, cutLight.lightRange);
            if (changeCounter < 100)
            {
                changeCounter += addition;
            }

            // Eases the range 5% of the gap per frame; going from 470 toward 370, the first frame
            // gives 465. Intensity eases by 4%.
            cutLight.lightRange = MathHelper.Lerp(cutLight.lightRange, desiredCutLightRange, 0.05f);
            cutLight.lightIntensity = MathHelper.Lerp(cutLight.lightIntensity, desiredCutLightIntensity, 0.04f);

            if (updateVideo)
            {
                videoEnd.Update(gameTime);
            }

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch sb)
        {
            if (updateVideo)
            {
                // The video is drawn in world space before the base cutscene drawing.
                videoEnd.DrawInGame(sb);
            }
            base.Draw(sb);
        }

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            hero.ChangeState("idle", true);
            gatoso = null;
            // Also scores the run and sets both the act switch and the per-world switch built from
            // currentWorld.
            Sandbox.Self.nextWorld = -4;
            Sandbox.Self.scoreboard.CalculateFinalScore();
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("act93Beaten", true);
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("world" + Sandbox.Self.currentWorld + "Beaten", true);
        }
    }
}
