/*
 * Scripts the scene's opening cutscene. The constructor loads sounds, finds the sorcerer,
 * princess, camera area, boss and three marker positions in the scene, and then branches on the
 * checkpoint. At checkpoint 0 it schedules a timeline of events keyed in milliseconds from the
 * cutscene start: the walk-in, the sorcerer's speech, glitch flicker during an earthquake, the
 * bubble prisons, the hero's charge and the SSJ transformation. Events given a start and an end
 * are evaluated across that span, which the lerps and the charge-particle event rely on. At any
 * other checkpoint it jumps straight to the post-bubble state and marks the cutscene ended.
 * OnCutsceneEnd restores the camera and hero settings changed here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelneTia.Objects;
using MelneTia.Objects.NPCs;
using Microsoft.Xna.Framework;
using MelneTia.Objects.Events;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Core;
using static MelneTia.Core.KeyAction;
using MelneTia.Engine.Music;

namespace MelneTia.Engine.Core
{
    class CutScene104Beggining : Cutscene
    {
        /// <summary>
        /// Times are milliseconds from cutscene start; the charge event compares them against
        /// cutsceneTime.TotalMilliseconds.
        /// </summary>
        private int HeroiAndaAteMeio = 1000;

        Princesa _princesa;



        /// <summary>
        /// The princess walks right from 700 ms to 7900 ms and turns left at 8400 ms.
        /// </summary>
        int PrincesaAndaAteDireita = 700;

        /// <summary>
        /// Target that PositionFeiticeiro eases the sorcerer toward; the scheduled events move this
        /// target instead of the sorcerer himself.
        /// </summary>
        Vector2 _desiredFeiticeiroPosition;
        SorcererBoss _feiticeiro;
        /// <summary>
        /// Never assigned, so it keeps the default 0 and the target-tracking event below runs from
        /// 0 to 7000 ms.
        /// </summary>
        private int FeiticeiroAndaAteEsquerda;
        private int FeiticeiroFala = 7911;

        /// <summary>
        /// Holds the camera tween factor from before the constructor sets 0.15, so OnCutsceneEnd
        /// can put it back.
        /// </summary>
        float _storedTweenFactor;
        private Object2D _cameraDummy;

        private CameraArea _cameraArea;
        WiFuriousBoss _wifurious;
        HeroGlitchAnimation _heroGlichAnimation;
        private AnimatedObject _ssj;
        GlitchShader _glitchShader;
        ShockwaveEffect _shockwaveShader;
        RadialBlurShader _radialBlurShader;
        /// <summary>
        /// Anchor for the earthquake section; most later offsets are written as Terremoto plus a
        /// delta.
        /// </summary>
        private int Terremoto = 15610;

        BubbleGlichPrision _heroGlitchPrision;
        
        Bloom bloom;

        /// <summary>
        /// These three are the centers of the CustomMarker areas named PrincesaPosition,
        /// WizPosition and HeroPosition, and they are the points each character is pulled to while
        /// imprisoned.
        /// </summary>
        private Vector2 _lockedPrincesaPosition;
        private Vector2 _lockedFeiticeiroPosition;
        private Vector2 _lockedHeroPosition;

        /// <summary>
        /// The charge-particle window lasts 4324 ms. PoderFinal equals Terremoto + 9400, the moment
        /// the transformation swaps in.
        /// </summary>
        private int PoderInicio = 20686;
        private int PoderFinal = 25010;
        
        public CutScene104Beggining(Rectangle area, String name) : base(area, name)
        {
            DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("sorcererInicio", "Content/Sound/Level 10/sorcererInicio.ogg");
            SoundManager.CreateSound("bolhasAtivadas", "Content/Sound/Level 10/Bolhas_ativadas.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("energia", "Content/Sound/Level 10/Energia.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("superHeroi", "Content/Sound/Level 10/Super_heroi.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("charge", "Content/Sound/Level 10/charge.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            // Loading DL Values
            _storedTweenFactor = Sandbox.Self.camera.tweenFactor;
            // First() throws InvalidOperationException if the scene has no SorcererBoss; the
            // marker lookups below fail the same way if a name is missing.
            _feiticeiro = Sandbox.Self.GetIObjects<SorcererBoss>().First();
            _princesa = Sandbox.Self.GetObjectByName<Princesa>("PrincesaBeggining");

            List<CustomMarker> cmList = Sandbox.Self.GetObjects<CustomMarker>();
            _lockedPrincesaPosition = cmList.Where(cm => cm.name == "PrincesaPosition").First().area.Center.ToVector2();
            _lockedFeiticeiroPosition = cmList.Where(cm => cm.name == "WizPosition").First().area.Center.ToVector2();
            _lockedHeroPosition = cmList.Where(cm => cm.name == "HeroPosition").First().area.Center.ToVector2();
            _cameraArea = Sandbox.Self.GetObjectByName<CameraArea>("Camera");
            _wifurious = Sandbox.Self.GetObjectByName<WiFuriousBoss>("WiFuriousBoss");
            _glitchShader = new GlitchShader();
            ShaderManager.preScalingShaders.Add(_glitchShader);


            _desiredFeiticeiroPosition = _feiticeiro.Position;
            // The princess's and sorcerer's sprite layers are each lowered by one before anything
            // is scheduled.
            Sandbox.Self.MoveObjectToLayer(_princesa, _princesa.spriteLayer - 1);
            Sandbox.Self.MoveObjectToLayer(_feiticeiro, _feiticeiro.spriteLayer - 1);


            // Only checkpoint 0 plays the full sequence; any other checkpoint takes the else
            // branch, which sets the end state immediately.
            if (Sandbox.Self.checkPoint == 0)
            {
               Sandbox.Self.cameraManager.overrideHorizontalState = MelneTia.Objects.CameraManager.HorizontalState.CENTERED;

                hero.Velocity.Y = 8;
                hero.Velocity.X = 0;
                _feiticeiro.SetHorizontalFlip(SpriteEffects.None);
                _princesa.ChangeState(Princesa.PrincesaStates.Jump);
                _princesa.Velocity.Y = 8;
                _cameraDummy = new Object2D();


                // The shockwave center is converted to screen coordinates now, from the hero's
                // current position minus (143, 121), not at the moment the shader is added at
                // Terremoto + 9400.
                _shockwaveShader = new ShockwaveEffect(800, 0.5f, Sandbox.Self.camera.
                    ObjectPositionOnScreen((hero.Position - new Vector2(143, 121))), true);
                _radialBlurShader = new RadialBlurShader(_lockedHeroPosition);
                bloom = GimmickManager.PreLoadedBloom;
                #region TRANSFORMAÇÃO

                #region SSJ


                {
                    Skin skin = SkinManager.GetCurrentSkin();
                    _ssj = new AnimatedObject(skin.SSJTexture);
                    // The 160×160 clips chain through their end callbacks: TransformInicio (frames
                    // 0–13) leads to TransformReset (frames 5–34), and that leads to transormFim,
                    // which loops frames 22–34 until _ssj is killed.
                    _ssj.animation.AddAnimationC("TransformInicio", 160, 160, new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 },
                        4, Animation.LoopType.FixedLastFrame, 24, 0, 0, 0, delegate() { _ssj.animation.SetAnimation("TransformReset", false); });

                    _ssj.animation.AddAnimationC("TransformReset", 160, 160, new int[] {5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34 }, 
                        4, Animation.LoopType.FixedLastFrame, 24, 0, 0, 0, delegate() { _ssj.animation.SetAnimation("transormFim", false); });
                    _ssj.animation.AddAnimationC("transormFim", 160, 160, new int[] { 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34 }, 
                        4, Animation.LoopType.InfiniteLoop, 24);
                    _ssj.animation.SetAnimation("TransformInicio", false);

                 
                }
                #endregion
                #endregion
                Sandbox.Self.camera.tweenFactor = 0.15f;

                hero.ChangeState("caindo_de_alto", false);


                _feiticeiro.ChangeState("idle", true);
                // Eases the sorcerer 1% toward his target on each evaluation from 0 to Terremoto +
                // 3800 = 19410 ms.
                AddEvent(delegate() { PositionFeiticeiro(); }, 0, Terremoto + 3800);

                // Holds RIGHT for the hero from 1000 to 7100 ms.
                commandList.Add(new CutsceneCommand(Command.RIGHT, HeroiAndaAteMeio, HeroiAndaAteMeio + 6100));

                AddEvent(delegate() { _cameraArea.onlyX = true; _cameraArea.condition.value = true; }, 5000);
             
               
               
                // The hero faces left at 7700 ms and back right at 8500 ms.
                AddEvent(delegate() { hero.animation.flip = SpriteEffects.FlipHorizontally; }, HeroiAndaAteMeio + 6700);
                AddEvent(delegate() { hero.animation.flip = SpriteEffects.None; }, HeroiAndaAteMeio + 7500);

                AddEvent(delegate() { _princesa.TurnRight(); }, PrincesaAndaAteDireita);
                AddEvent(delegate() { _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL; }, PrincesaAndaAteDireita);
                
                AddEvent(MovePrincessToRight, PrincesaAndaAteDireita);
                AddEvent(StopPrincess, PrincesaAndaAteDireita + 7200);

                AddEvent(delegate() { _princesa.TurnLeft(); }, PrincesaAndaAteDireita + 7700);

                


                // From 0 to 7000 ms the sorcerer's target follows 150 px left of the hero.
                AddEvent(delegate() { _desiredFeiticeiroPosition.X = hero.Position.X - 150; }, FeiticeiroAndaAteEsquerda, FeiticeiroAndaAteEsquerda + 7000);

                AddEvent(delegate() { DisconectedMelodyEventManager.PlayDisconectedEvent("sorcererInicio", ChannelGroupManager.MusicVoices); }, FeiticeiroFala);
                // The target is shifted +50 at 7911 ms and −50 at 10911 ms, so it ends where it
                // started.
                AddEvent(delegate() { _desiredFeiticeiroPosition.X += 50; }, FeiticeiroFala);
                AddEvent(delegate() { hero.ChangeState("idle_batendo_pe", false); }, FeiticeiroFala + 1000);
                AddEvent(delegate() { _desiredFeiticeiroPosition.X -= 50; _feiticeiro.SetHorizontalFlip(SpriteEffects.FlipHorizontally); }, FeiticeiroFala + 3000);
               


                AddEvent(delegate() { _glitchShader.JumpBoxesValue(.02f); 
                                      _glitchShader.JumpLineValue(.02f); }, FeiticeiroFala + 5000);
                AddEvent(delegate() { _glitchShader.JumpBoxesValue(.02f);
                                      _glitchShader.JumpLineValue(.03f);  }, FeiticeiroFala + 6000);
#region GLITCHES ATÉ ESQUERDA E DIREITA
                // Hero and princess facing are each toggled twice here, so both end in their
                // starting facing.
                AddEvent(delegate() { hero.animation.flippedHorizontally = !hero.animation.flippedHorizontally; }, FeiticeiroFala + 6000 + 300);


                AddEvent(delegate()
                {
                    if (_princesa.Flip == SpriteEffects.None) _princesa.TurnLeft();
                    else _princesa.TurnRight();
                }, FeiticeiroFala + 6000 + 400);
               
                AddEvent(delegate() { hero.animation.flippedHorizontally = !hero.animation.flippedHorizontally; }, FeiticeiroFala + 6000 + 1100);
                
                
                AddEvent(delegate()
                {
                    if (_princesa.Flip == SpriteEffects.None) _princesa.TurnLeft();
                    else _princesa.TurnRight();
                }, FeiticeiroFala + 6000 + 1400);
#endregion

                // Earthquake at 15610 ms: a camera shake and a 550 ms controller vibration.
                AddEvent(delegate()
                {
                    Sandbox.Self.cameraManager.ShakeCamera(468, 2);
                    Controller.VibrateController(550);
                }, Terremoto);


                AddEvent(delegate()
                {
                    _glitchShader.JumpBoxesValue(.03f);
                    _glitchShader.JumpLineValue(.04f); 
                    hero.ChangeState("assustado2", false);
                }, Terremoto);
                AddEvent(delegate()
                {
                    _princesa.TurnRight();
                    _princesa.ChangeState(Princesa.PrincesaStates.Espanto);
                }, Terremoto + 100);

#region GLITCHES EFEITOS DURANTE TERREMOTO
                // Ten glitch pulses at one-second steps from 15610 to 24610 ms. The loop variable
                // is used only in the time argument, which is computed when each event is added,
                // so the delegates do not share a changing i.
                for (int i = 0; i < 10; i++)
                {
                    AddEvent(delegate()
                    {
                        _glitchShader.JumpBoxesValue(.02f);
                        _glitchShader.JumpLineValue(.03f); 
                    }, Terremoto + i * 1000);
                }
                // Five hero facing toggles every 500 ms from 16110 to 18110 ms. The count is odd,
                // so the hero ends mirrored from where this loop found him.
                for (int i = 0; i < 5; i++)
                {
                    AddEvent(delegate() { hero.animation.flippedHorizontally = !hero.animation.flippedHorizontally; }, Terremoto + 500 + i * 500);
                }
                // Five princess turns at 700 ms steps, from 16150 to 18950 ms.
                for (int i = 0; i < 5; i++)
                {
                    AddEvent(delegate()
                    {
                        if (_princesa.Flip == SpriteEffects.None) _princesa.TurnLeft();
                        else _princesa.TurnRight();
                    }, Terremoto + 540 + i * 700);
                }
                // Flips the sorcerer to the opposite of his current facing, read from the sign of
                // his animation scale, five times from 16210 to 18210 ms.
                for (int i = 0; i < 5; i++)
                {
                    AddEvent(delegate()
                    {
                        _feiticeiro.SetHorizontalFlip(_feiticeiro.GetAnimationScaleX > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
                    }, Terremoto + 600 + i * 500);
                }
#endregion
                // These two sounds line up with the sorcerer's bubble at 17610 ms and the
                // princess's at 17810 ms.
                eventList.Add(new CutsceneEvent(delegate() { SoundManager.PlaySceneSoundFX("bolhasAtivadas", false); }, Terremoto + 2000));
                eventList.Add(new CutsceneEvent(delegate() { SoundManager.PlaySceneSoundFX("bolhasAtivadas", false); }, Terremoto + 2200));


                AddEvent(delegate()
                {
                    _feiticeiro.ChangeState("glitch", true);
                    Sandbox.Self.AddObject(new BubbleGlichPrision(_feiticeiro));
                }, Terremoto + 2000);


                AddEvent(delegate()
                {
                    
                    _princesa.ChangeState(Princesa.PrincesaStates.GlitchHurt);
                    Sandbox.Self.AddObject(new BubbleGlichPrision(_princesa));

                }, Terremoto + 2200);

                
                // At 18010 ms the real hero is hidden and replaced by a glitch animation that
                // follows him, inside his own bubble. Both references are kept because later
                // events kill the animation and dismiss the bubble.
                AddEvent(delegate()
                {
                    hero.visible = false;
                    _heroGlichAnimation = new HeroGlitchAnimation(hero);
                    Sandbox.Self.AddObject(_heroGlichAnimation);
                    _heroGlitchPrision = new BubbleGlichPrision(hero);
                    Sandbox.Self.AddObject(_heroGlitchPrision);
                }, Terremoto + 2400);

                // From 18510 to 23910 ms the princess and sorcerer are pulled 3% closer to their
                // markers on each evaluation. The princess's gravity and velocity are cleared
                // every time so physics cannot undo the pull.
                AddEvent(delegate ()
                {
                    _princesa.Position = Vector2.Lerp(_princesa.Position, _lockedPrincesaPosition, .03f);
                    _princesa.ApplyGravity = false;
                    _princesa.Velocity = Vector2.Zero;
                    _feiticeiro.Position = Vector2.Lerp(_feiticeiro.Position, _lockedFeiticeiroPosition, .03f);
                }, Terremoto + 4500 - 1600, Terremoto + 6700 + 1600);
                // The hero's pull runs from 18760 to 24160 ms, with gravity off and velocity
                // zeroed on each evaluation.
                AddEvent(delegate ()
                {
                   
                    hero.ApplyGravity = false;
                    hero.Velocity = Vector2.Zero;
                    hero.Position = Vector2.Lerp(hero.Position, _lockedHeroPosition, .03f);
                }, Terremoto + 2750 +2000 - 1600, Terremoto + 6950 + 1600);

                AddEvent(delegate() { _wifurious.ChangeState("TeleportInCutscene", true); }, Terremoto);

                eventList.Add(new CutsceneEvent(delegate() { SoundManager.PlaySceneSoundFX("charge", false); }, Terremoto + 5676));
                // Bloom turns on at 20686 ms, when the charge particles start.
                AddEvent(delegate()
                {
                    ShaderManager.preScalingShaders.Add(bloom);
                    hero.Position.Y++;
                }, PoderInicio);
                Random rand = new Random();
                // Spawn probability follows an ease-in-out curve, (1 − cos(πp)) / 2, over the
                // window. At 22848 ms p = 0.5, so about half the evaluations spawn a particle, and
                // that particle gets alpha 0.5. Near PoderFinal almost every evaluation spawns
                // one.
                AddEvent(delegate()
                {
                    double time = cutsceneTime.TotalMilliseconds;
                    double progress = (time - PoderInicio) / (PoderFinal - PoderInicio);
                    double rate = ((-Math.Cos(progress * Math.PI) + 1) / 2);
                    double value = rand.NextDouble();
                    if (value < rate)
                    {
                        chargeParticle((float)progress);
                    }
                }, PoderInicio, PoderFinal);
                // At 25010 ms, right when charging stops, the glitch hero is killed and the SSJ
                // sprite appears at hero + (25, −5). This event needs _heroGlichAnimation from the
                // 18010 ms event. Bloom is swapped out for the shockwave and the radial blur.
                AddEvent(delegate()
                {
                    hero.visible = false;
                    _heroGlichAnimation.kill = true;
                    ShaderManager.preScalingShaders.Add(_shockwaveShader);
                    ShaderManager.preScalingShaders.Add(_radialBlurShader);
                    Sandbox.Self.AddObject(_ssj);
                    _ssj.Position = hero.Position + new Vector2(25f, -5);
                    ShaderManager.preScalingShaders.Remove(bloom);
                    Sandbox.Self.AddObject(new ScreenFlash(10, .02f));
                }, Terremoto + 9400);
                AddEvent(delegate()
                {
                    _wifurious.InitMusic2();
                }, Terremoto + 6576);
                // Removes the radial blur 1400 ms after it was added, at 26410 ms.
                AddEvent(delegate()
                {
                    ShaderManager.preScalingShaders.Remove(_radialBlurShader);
                }, Terremoto + 10800);
                
                // The sound plays at 24875 ms, 135 ms before the transformation.
                eventList.Add(new CutsceneEvent(delegate() { SoundManager.PlaySceneSoundFX("superHeroi", false); }, Terremoto + 6576+400 + 554+1735));
                // The hero's bubble is dismissed at 26010 ms; _heroGlitchPrision must already
                // exist from the 18010 ms event.
                AddEvent(delegate() { _heroGlitchPrision.Disappear(); }, Terremoto + 8800 + 1600);
                // At 27210 ms the SSJ sprite is removed and the real hero returns, visible, with
                // gravity and falling.
                AddEvent(delegate() 
                {
                   
                    _ssj.kill = true;
                    hero.ApplyGravity = true;
                    hero.ChangeState("falling", false);
                    hero.animation.flip = SpriteEffects.None;
                    hero.visible = true;

                }, Terremoto + 10000 + 1600);
            }
            else
            {
                _princesa._animation.visible = true;
                // A lerp factor of 1 lands exactly on the target, so both characters snap to their
                // markers.
                _princesa.Position = Vector2.Lerp(_princesa.Position, _lockedPrincesaPosition, 1);
                _princesa.ApplyGravity = false;
                _princesa.Velocity = Vector2.Zero;
                _feiticeiro.Position = Vector2.Lerp(_feiticeiro.Position, _lockedFeiticeiroPosition, 1);
                // Kept in step so that any later PositionFeiticeiro call does not drag the
                // sorcerer off his marker.
                _desiredFeiticeiroPosition = _feiticeiro.Position;
                _feiticeiro.ChangeState("glitch", true);
                Sandbox.Self.AddObject(new BubbleGlichPrision(_feiticeiro));

                _princesa.ChangeState(Princesa.PrincesaStates.GlitchHurt);
                Sandbox.Self.AddObject(new BubbleGlichPrision(_princesa));



                _cameraArea.condition.value = true;
                ChangeLighting sceneChanger = (ChangeLighting)Sandbox.Self.GetObjectByName<ChangeLighting>("ChangeLighting");
                sceneChanger.OverrideTrigger();
                _wifurious.InitMusic2();
                // Setting this here skips the whole timeline on checkpoint restarts.
                cutSceneEnded = true;
            }

        }

        /// <summary>
        /// Adds one movement command per call toward finalPositionX while the hero is more than
        /// minDistanceToDestination away. For example, with the hero at X 500 and a target of 520,
        /// the distance is 20 &gt; 10, so RIGHT is added. Once within range, setRaiva stops the
        /// hero and switches him to cutscene-raiva.
        /// </summary>
        public void PositionHero(float finalPositionX, int minDistanceToDestination = 10, bool setRaiva = false)
        {
            float distance = MathHelper.Distance(hero.Position.X, finalPositionX);
            if (distance > minDistanceToDestination) {
                Command command = hero.Position.X > finalPositionX ? Command.LEFT : Command.RIGHT;
                commandList.Add(new CutsceneCommand(command, 0));
            } else if (setRaiva) {
                hero.Velocity = Vector2.Zero;
                hero.ChangeState("cutscene-raiva", false);
            }
        }

        /// <summary>
        /// Places the dummy at a weighted mean: hero 25%, princess 25% and sorcerer 50%.
        /// _cameraDummy exists only after the checkpoint 0 branch.
        /// </summary>
        private void PositionCameraDummy()
        {
            Vector2 midPoint = Vector2.Lerp(hero.Position, _princesa.Position, .5f);
            _cameraDummy.Position = Vector2.Lerp(midPoint, _feiticeiro.Position, .5f);
        }

        /// <summary>
        /// Moves the sorcerer 1% of the remaining gap per call.
        /// </summary>
        float _feiticeiroPositionLerpFactor = 0.01f;
        private void PositionFeiticeiro()
        {
            _feiticeiro.Position = Vector2.Lerp(_feiticeiro.Position, _desiredFeiticeiroPosition, _feiticeiroPositionLerpFactor);
        }


        void MovePrincessToLeft()
        {
            // Drives the princess through her virtual stick: −1 for left, 1 for right and 0 to
            // stop.
            _princesa.VirtualHorizontalAnalogicStickX = -1;
        }

        void MovePrincessToRight()
        {
            _princesa.VirtualHorizontalAnalogicStickX = 1;
        }

        void StopPrincess()
        {
            _princesa.VirtualHorizontalAnalogicStickX = 0;
        }

        /// <summary>
        /// Undoes what the constructor changed: restores the camera tween factor, clears the
        /// horizontal override so the camera follows the hero forward, and re-enables gravity.
        /// GetObjectByName must find an InvisibleWall named Wall2, which is triggered here.
        /// </summary>
        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            hero.ChangeState("idle", true);
            Sandbox.Self.cameraManager.horizontalState = MelneTia.Objects.CameraManager.HorizontalState.FORWARD;
            Sandbox.Self.cameraManager.overrideHorizontalState = null;
            Sandbox.Self.cameraManager.linkedObject = hero;
            hero.ChangeState("Idle", false);
            Sandbox.Self.camera.tweenFactor = _storedTweenFactor;
            Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
            _wifurious.ChangeState("Idle", true);
            _cameraArea.onlyX = false;
            _feiticeiro.crossbowLock = false;
        }

        /// <summary>
        /// _alpha is the charge progress from 0 to 1, so particles grow stronger as the window
        /// advances. They go into particle layer index 3.
        /// </summary>
        public void chargeParticle(float _alpha)
        {

            Sandbox.Self.particleLayers[3].AddSimpleParticle(new MelneTia.Objects.Particles.LightChargeParticle(_alpha));
        }
    }
}
