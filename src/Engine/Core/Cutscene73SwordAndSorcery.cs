/*
 * Scripts a long timed cutscene on one timeline. Along it, the screen shakes, lightning strikes,
 * the hero walks into place, an alien ship rises and leaves, the sorcerer stabs the hero and a
 * princess interlude fades in and out. After that, the hero takes a glowing sword, floats,
 * transforms and dashes before the game saves and ends the stage. The constructor registers every
 * event with times shifted by offset. Update bobs the ship and advances the shared sine phase that
 * the floating methods reuse. Draw adds the princess overlay inside its time window. The static
 * sorc must already be assigned when the constructor runs.
 */
using System;
using System.Collections.Generic;
using MelneTia.Objects;
using MelneTia.Objects.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using static MelneTia.Core.KeyAction;
using MelneTia.Engine.Music;
using MelneTia.Scenes;
using Microsoft.Xna.Framework.Media;
using MelneTia.Objects.Particles;
using Microsoft.Xna.Framework.Input;
using MelneTia.Objects.Events;

namespace MelneTia.Engine.Core
{
    class Cutscene73SwordAndSorcery : Cutscene
    {
        /// <summary>
        /// The constructor copies the old boss position onto this shared instance, and it only
        /// enters the scene at 22000 + offset, when the SorcererBoss is killed.
        /// </summary>
        public static CutsceneSorcerer sorc;
        AlienShip ship;

        Vector2 positionShip;
        Vector2 shipPositionVariation;
        Vector2 positionDeadSword;
        Vector2 heroPosition;

        DedSwordBrilhante dedSword;
        RadialBlurShader radialBlur;
        Bloom bloom;

        AnimatedObject ssj;
        AnimatedObject dash;
        PrincesaEntreFases princesaEntreFases;

        /// <summary>
        /// This alpha ramp replaces princesaEntreFases when Menu.LoadVideo is false, and its value
        /// decides when the princess theme starts.
        /// </summary>
        float fixAlphaControl = 0f;
        FMOD.Channel fixPrincesaChannel;

        /// <summary>
        /// This shift is added to every event time; at -8307, an event written as 8307 + offset
        /// fires at 0 ms.
        /// </summary>
        int offset = 0;
        public static Video staticVideo;

        bool stopHeroMovement = false;
        /// <summary>
        /// These frame counters throttle lightning so that a bolt spawns only every few calls of
        /// RaioNoBuraco or RaioBackground.
        /// </summary>
        int counterRaio = 0;
        int counterRaioBG = 0;
        public Cutscene73SwordAndSorcery(Rectangle area, string name)
            : base(area, name)
        {
            {
                // The old boss stays in the scene until the event at 22000 + offset kills it and
                // adds sorc in its place.
                var oldSorc = Sandbox.Self.GetObjects<SorcererBoss>()[0];
                sorc.position = oldSorc.Position;
                
                // With video on, the interlude object holds the theme channel; otherwise only the
                // theme sound is created, and fixAlphaControl later decides when it plays.
                if (Menu.LoadVideo)
                {
                    princesaEntreFases = new PrincesaEntreFases();
                    princesaEntreFases.ignoreChange = true;
                    princesaEntreFases.Start(new int[] { 73 });
                }
                else
                {
                    SoundManager.CreateSound("princesatheme", "Content/Sound/princesa/73princesa.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                    fixAlphaControl = 0f;
                }

                SoundManager.CreateSound("part2", "Content/Sound/Level 7/73 cut 2.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.CreateSound("part3", "Content/Sound/Level 7/73 cut 3.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.CreateSound("minibolt", "Content/Sound/Level 7/mini bolt.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.CreateSound("nave", "Content/Sound/Level 7/Nave.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.CreateSound("tremor", "Content/Sound/Level 7/Tremor.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

                // Both the music sound and its channel are set to play once instead of looping.
                MusicManager.Self.musicBase.setMode(FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                MusicManager.Self.musicBaseChannel.setMode(FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

                uint revTime = 0;
                MusicManager.Self.musicBaseChannel.getPosition(out revTime, FMOD.TIMEUNIT.MS);

                offset = -8307;


                SwitchManager.local.SetSwitch("cut_hard", true);

                var skin = SkinManager.GetCurrentSkin();
                ssj = new AnimatedObject(skin.SSJTexture);
                // The callbacks chain the three animations: frames 0 to 13 play first, then 5 to
                // 34, then 22 to 34 repeat forever.
                ssj.animation.AddAnimationC("TransformInicio", 160, 160, new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 }, 4, Animation.LoopType.FixedLastFrame, 24, 0, 0, 0, delegate { ssj.animation.SetAnimation("TransformReset", false); });
                ssj.animation.AddAnimationC("TransformReset", 160, 160, new int[] { 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34 }, 4, Animation.LoopType.FixedLastFrame, 24, 0, 0, 0, delegate { ssj.animation.SetAnimation("transormFim", false); });
                ssj.animation.AddAnimationC("transormFim", 160, 160, new int[] { 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34 }, 4, Animation.LoopType.InfiniteLoop, 24, 0, 0, 0, null);

                ssj.animation.SetAnimation("TransformInicio", false);

                dash = new AnimatedObject(skin.SuperHeroDashTexture);
                // The dash sheet is treated as a 4 by 2 grid, so each cell is a quarter of its
                // width and half its height; dashIdle holds one frame until the event at 88500 +
                // offset starts dash.
                dash.animation.AddAnimationC("dash", dash.animation.spriteSheet.Width / 4, dash.animation.spriteSheet.Height / 2, 8, 5, Animation.LoopType.LoopOnce, 0, 0, 0, 0, null);
                dash.animation.AddAnimationC("dashIdle", dash.animation.spriteSheet.Width / 4, dash.animation.spriteSheet.Height / 2, 1, 5, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
                dash.animation.SetAnimation("dashIdle", false);

                // The game camera area is disabled, and Wall2 is made inactive and marked to be
                // killed.
                Sandbox.Self.GetObjectByName<CameraArea>("CameraGame").active = false;
                var wall = Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2");
                wall.Active = false;
                wall.kill = true;

                // The blur is built now, but it only joins the shader list at 85000 + offset,
                // after its position is moved to the ssj sprite.
                radialBlur = new RadialBlurShader(ssj.Position);
                bloom = GimmickManager.PreLoadedBloom;
                AddEvent(() => Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED, 0);
                // Unlike most events, these two camera events are not shifted by offset; for
                // example, the offset X eases 10% toward 100 each frame, so 0 becomes 10 and then
                // 19.
                AddEvent(() => Sandbox.Self.cameraManager.offset.X = MathHelper.Lerp(Sandbox.Self.cameraManager.offset.X, 100, 0.1f), 3000 , 4000);

                // With offset at -8307, this runs every frame from 0 to 13693 ms, shaking the
                // camera and vibrating the controller.
                AddEvent(() =>
                {
                    Sandbox.Self.cameraManager.ShakeCamera(1, 1);
                    MelneTia.Core.Controller.VibrateController(1);
                }, 8307 + offset, 22000 + offset);
                AddEvent(() => SoundManager.PlaySound("tremor", false, ChannelGroupManager.SceneFX), 8307 + offset);
                AddEvent(() => hero.ChangeState("hurt2", false), 8307 + offset);
                AddEvent(FlashScreen, 8307 + offset);
                AddEvent(RaioBackground, 8307 + offset, 20000 + offset);

                AddEvent(() =>
                {
                    hero.ChangeState("idle", false);
                }, 9300 + offset);

                // This runs from 1500 to 11693 ms and only queues a walk right while the hero is
                // left of X 1000 and no command is pending.
                AddEvent(PositionHero, 9807 + offset, 20000 + offset);
                AddEvent(() =>
                {
                    hero.ChangeState("assustado_nave", false);
                }, 19000 + offset);
                // The ship rises from 5693 to 15693 ms, and the lightning under it runs until
                // 18693 ms.
                AddEvent(ShipGoesUp, 14000 + offset, 24000 + offset);

                AddEvent(() =>
                {
                    SoundManager.PlaySound("nave", false, ChannelGroupManager.SceneFX).setVolume(0.7f);
                }, 15000 + offset);

                AddEvent(RaioNoBuraco, 14000 + offset, 27000 + offset);
                // This second RaioBackground window overlaps the first from 5693 to 11693 ms, so
                // the shared counter advances twice per frame there and bolts come twice as often.
                AddEvent(RaioBackground, 14000 + offset, 24000 + offset);
                // At 13693 ms, the original boss is removed and the shared sorc replaces it at the
                // copied position.
                AddEvent(() =>
                {
                    oldSorc.kill = true;
                    Sandbox.Self.AddObject(sorc);
                }, 22000 + offset);

                AddEvent(WalkSorcerer, 23000 + offset);
                // The stab comes at 22693 ms, after WalkSorcerer has sent the sorcerer toward X
                // 910.
                AddEvent(StabHero, 31000 + offset);
                AddEvent(() =>
                {
                    Sandbox.Self.cameraManager.ShakeCamera(1, 1);

                }, 27000 + offset, 31000 + offset);
                AddEvent(ShipGoesAway, 27000 + offset, 40000 + offset);
                AddEvent(() => Sandbox.Self.cameraManager.offset.X = MathHelper.Lerp(Sandbox.Self.cameraManager.offset.X, 25f, 0.08f), 28000 + offset, 40000 + offset);

                // From 29693 to 50693 ms, the overlay alpha climbs 0.005 per frame toward 2. Past
                // 1, the cinema bars are hidden and the theme is played again whenever its channel
                // has stopped. Starting from 0, the fixAlphaControl path needs 200 calls to pass
                // 1.
                AddEvent(() =>
                {

                    if (Menu.LoadVideo)
                    {
                        staticVideo.Play();

                        princesaEntreFases.alphaControl = princesaEntreFases.alphaControl.StepTowards(2f, 0.005f);

                        if (princesaEntreFases.alphaControl > 1)
                        {
                            CutSceneManager.showCinemaBars = false;
                            if (SoundManager.ChannellStopped(princesaEntreFases.themeChannel))
                                princesaEntreFases.themeChannel = SoundManager.PlaySound("princesatheme", false, ChannelGroupManager.SceneMusic);
                        }
                    }
                    else
                    {
                        fixAlphaControl = fixAlphaControl.StepTowards(2f, 0.005f);

                        if (fixAlphaControl > 1 && SoundManager.ChannellStopped(fixPrincesaChannel))
                            fixPrincesaChannel = SoundManager.PlaySound("princesatheme", false, ChannelGroupManager.SceneMusic);
                    }
                }, 38000 + offset, 59000 + offset);

                // Only the video path fades out, at 0.007 per frame toward 0 from 51693 to 58693
                // ms, and the cinema bars are turned back on.
                AddEvent(() =>
                {
                    if (Menu.LoadVideo)
                    {
                        princesaEntreFases.alphaControl = princesaEntreFases.alphaControl.StepTowards(0, 0.007f);
                        CutSceneManager.showCinemaBars = true;
                    }
                }, 60000 + offset, 67000 + offset);
                AddEvent(() => SoundManager.PlaySound("part3", false, ChannelGroupManager.SceneFX), 62500 + offset);
                AddEvent(FlashScreen, 65000 + offset);

                AddEvent(() =>
                {
                    ShaderManager.preScalingShaders.Add(bloom);
                    hero.Position.Y += 1;
                }, 68000 + offset);

                // GetSword runs 20 ms before FloatSword and well before the startBrilho and kill
                // events, because all of them use the dedSword it creates.
                AddEvent(GetSword, 65020 + offset);
                AddEvent(FloatSword, 65040 + offset, 74000 + offset);
                AddEvent(FloatSwordTowardsHero, 72000 + offset, 78500 + offset);
                AddEvent(FlashScreen, 78500 + offset);
                AddEvent(() => dedSword.kill = true, 78500 + offset);
                // FloatHero starts from the heroPosition saved in GetSword, not from where the
                // hero is when floating begins.
                AddEvent(FloatHero, 79540 + offset, 84000 + offset);

                AddEvent(() => hero.ChangeState("startFlutuando", false), 78550 + offset);
                AddEvent(() => dedSword.animation.SetAnimation("startBrilho", false), 68500 + offset);
                // At 76693 ms, the hero is hidden and the ssj sprite takes its place 45 units to
                // the right, while a shockwave is added at the hero's screen position.
                AddEvent(() =>
                {
                    hero.visible = false;
                    ShaderManager.preScalingShaders.Add(new ShockwaveEffect(800, 0.5f, Sandbox.Self.camera.ObjectPositionOnScreen(hero.Position - new Vector2(143, 121)), true, null));
                    Sandbox.Self.AddObject(ssj);
                    ssj.Position = hero.Position + new Vector2(45, 0);
                }, 85000 + offset);
                AddEvent(TinyFlashScreen, 85000 + offset);

                AddEvent(() =>
                {
                    ShaderManager.preScalingShaders.Add(radialBlur);
                    radialBlur.Position = ssj.Position - new Vector2(143, 121);

                }, 85000 + offset);

                // The radial blur is removed 440 ms after it was added.
                AddEvent(() => ShaderManager.preScalingShaders.Remove(radialBlur), 85000 + 440 + offset);
                AddEvent(() =>
                {
                    Sandbox.Self.AddObject(dash);
                    ssj.visible = false;
                    dash.animation.SetAnimation("dash", false);
                    ShaderManager.preScalingShaders.Add(new ShockwaveEffect(1200, 0.5f, Sandbox.Self.camera.ObjectPositionOnScreen(hero.Position - new Vector2(143, 121)), false, null));
                }, 88500 + offset);
                // The stage change and the bloom removal both fall at 82693 ms, the end of the
                // timeline.
                AddEvent(ChangeLevel, 91000 + offset);
                AddEvent(() => ShaderManager.preScalingShaders.Remove(bloom), 91000 + offset);
            }

            ship = new AlienShip();
            ship.Position = new Vector2(1450, 2000);
            Sandbox.Self.AddObject(ship);

            positionShip = ship.Position;
            shipPositionVariation = Vector2.Zero;
        }

        public override void Update(GameTime gameTime)
        {
            // The two phases grow at different rates, so the bob path does not repeat in step; X
            // swings ±5 and Y swings ±14 around positionShip. The Y phase also drives the sword
            // and hero floats.
            shipPositionVariation += new Vector2(0.024f, 0.032f);

            ship.Position.X = positionShip.X + (float)Math.Sin(shipPositionVariation.X) * 5;
            ship.Position.Y = positionShip.Y + (float)Math.Sin(shipPositionVariation.Y) * 14;

            if (Menu.LoadVideo)
            {
                // The interlude updates from 32000 + offset but is drawn only from 36000 + offset,
                // and both stop at 80000 + offset.
                if (cutsceneTime.TotalMilliseconds > 32000 + offset && cutsceneTime.TotalMilliseconds < 80000 + offset)
                    princesaEntreFases.Update(gameTime);
            }

            // The dash sprite tracks the hero at a fixed offset every frame, so it appears in
            // place when it is added at 88500 + offset.
            if(dash != null)
            dash.Position = hero.Position + new Vector2(141.5f, -112);

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch sb)
        {
            base.Draw(sb);
            if (Menu.LoadVideo)
            {
                if (cutsceneTime.TotalMilliseconds > 36000 + offset && cutsceneTime.TotalMilliseconds < 80000 + offset)
                    princesaEntreFases.DrawInGame(sb);
            }
        }

        void PositionHero()
        {
            // The empty-queue check keeps at most one pending command, so a new step is only
            // queued after the last one is consumed.
            if (hero.Position.X < 1000 && commandList.Count == 0)
            {
                commandList.Add(new CutsceneCommand(Command.RIGHT, 160));
            }
        }

        void ShipGoesUp()
        {
            // positionShip is the centre of the bob, so moving it slides the whole oscillation
            // toward X 1250 and Y 1350.
            positionShip.Y = positionShip.Y.StepTowards(1350, 1.5f);
            positionShip.X = positionShip.X.StepTowards(1250, 0.3f);
        }

        void WalkSorcerer()
        {
            // The sorcerer is clamped to X 600 or more through _position and aimed at 910; the
            // walk state is forced only while it is still left of 910.
            sorc.initialPosition.Y = 1501;
            if (sorc.position.X < 600) sorc._position.X = 600;
            sorc.targetX = 910;

            if (sorc.position.X < 910)
                sorc.ChangeStateNaMarra("andando");
        }

        void StabHero()
        {
            // fakingDeath makes sure the fatal attack is forced only once, while targetX is set to
            // 1100 on every call.
            if (!hero.fakingDeath)
            {
                hero.fakingDeath = true;
                sorc.ChangeStateNaMarra("ataque_fatal");
            }

            sorc.targetX = 1100;
        }

        void ShipGoesAway()
        {
            positionShip.X = positionShip.X.StepTowards(2800, 1.5f);
            positionShip.Y = positionShip.Y.StepTowards(0, 1.5f);
        }

        void GetSword()
        {
            // This swaps the level's sword for the glowing one at the same spot and records the
            // hero position that FloatHero later animates from.
            var sw = Sandbox.Self.GetObjectByName<DedSword>("dedSword");
            positionDeadSword = sw.Position;
            sw.kill = true;

            heroPosition = hero.Position;
            dedSword = new DedSwordBrilhante(positionDeadSword);
            Sandbox.Self.AddObject(dedSword);
        }

        void FloatSword()
        {
            positionDeadSword.Y = positionDeadSword.Y.StepTowards(1472, 0.32f);
            // The ±4 sine bob sits on top of the stepped base Y and shares the ship's Y phase.
            dedSword.Position.Y = positionDeadSword.Y + (float)Math.Sin(shipPositionVariation.Y) * 4;
        }

        void FloatHero()
        {
            hero.ApplyGravity = false;
            hero.Velocity.Y = 0;
            heroPosition.Y = heroPosition.Y.StepTowards(1462, 0.32f);
            // Scaling the phase by -0.7 gives the hero a slower, mirrored bob compared with the
            // sword.
            hero.Position.Y = heroPosition.Y + (float)Math.Sin(shipPositionVariation.Y * -0.7f) * 4;
        }

        void FlashScreen()
        {
            Sandbox.Self.AddObject(new ScreenFlash(20, 0.01f));
        }

        void TinyFlashScreen()
        {
            Sandbox.Self.AddObject(new ScreenFlash(10, 0.02f));
        }

        void FloatSwordTowardsHero()
        {
            // The target is 20 units right of the hero and is recomputed every call, so the sword
            // follows the hero if it moves.
            positionDeadSword = positionDeadSword.StepTowards(hero.Position + new Vector2(20, 0), 0.2f);
            dedSword.Position.Y = positionDeadSword.Y + (float)Math.Sin(shipPositionVariation.Y) * 4;
            dedSword.Position.X = positionDeadSword.X;
        }

        void ChangeLevel()
        {
            // If the current world's next index is above worldsUnlocked, worldsUnlocked is raised
            // to it; for example, currentWorld 3 with 3 unlocked becomes 4.
            Sandbox.Self.nextWorld = Sandbox.Self.currentWorld;
            if (Sandbox.Self.nextWorld + 1 > Save.StageSave.saveInfo.worldsUnlocked)
                Save.StageSave.saveInfo.worldsUnlocked = Sandbox.Self.nextWorld + 1;

            AchievementSystem.Achieve(7);
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("world" + Sandbox.Self.currentWorld + "Beaten", true);
            // The unlock and the beaten switch are written to the save before the stage-change
            // fields are set.
            Save.CurrentSave = Save.StageSave;
            Save.SaveGame();
            Sandbox.Self.StageEnded = true;
            Sandbox.Self.nextStage = -2;
            Sandbox.Self.nextWorld = -1;
            Sandbox.Self.checkPoint = 0;
            Sandbox.Self.changingStage = true;
        }

        void RaioNoBuraco()
        {
            // The comparison happens before the increment, so a bolt spawns on every tenth call;
            // RaioBackground, which uses > 15, spawns on every seventeenth.
            if (counterRaio++ > 8)
            {
                counterRaio = 0;
                // The bolt's X is random between 1184 and 1556, and its Y is 350 to 520 below the
                // ship's current Y, so the bolts follow the moving ship.
                CutsceneLightning raio = new CutsceneLightning(RNG.NextVector2(1184, 1556,
                    ship.Position.Y + 350, ship.Position.Y + 520), false, 0, RNG.NextInt(0, 4));
                SoundManager.PlaySound("minibolt", false, ChannelGroupManager.SceneFX).setVolume(0.5f);
                Sandbox.Self.AddObject(raio);
            }
        }

        void RaioBackground()
        {
            if (counterRaioBG++ > 15)
            {
                counterRaioBG = 0;
                // Background bolts use a fixed Y of 1625 and an X between 112 and 1072, and they
                // are drawn at 75% alpha and 70% scale.
                CutsceneLightning raio = new CutsceneLightning(RNG.NextVector2(112, 1072,
                    1625, 1625), false, 0, RNG.NextInt(0, 1), false, true);
                raio.animation.alpha = 0.75f;
                raio.animation.scale = new Vector2(0.7f, 0.7f);
                Sandbox.Self.AddObject(raio);
                SoundManager.PlaySound("minibolt", false, ChannelGroupManager.SceneFX).setVolume(0.5f);
            }
        }

        void BecomeSSJ()
        {
            if (hero.currentState.name != "super_heroi_frente")
            {
                hero.ChangeState("super_heroi_frente", true);
                Sandbox.Self.AddObject(new ScreenFlash(30, 0.1f));
                SwitchManager.local.GetSwitch("cut_hard").value = true;
            }
        }

        void FlyAway()
        {
            hero.Position = hero.Position.StepTowards(new Vector2(5000, 0), 4);
        }
    }
}
