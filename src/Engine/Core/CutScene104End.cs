/*
 * Plays a scripted escape scene on a fixed timeline. The constructor gathers the scene's objects
 * (princess NPC, sorcerer boss, glitch prisons, alien blockage, quake particle generators, camera
 * area) and schedules its actions through AddEvent, direct eventList entries and commandList input
 * commands, all keyed to the integer marks declared as fields. Events given both a start and an
 * end time run across that window, so the easing helpers (PositionFeiticeiro, PositionCameraDummy,
 * PositionHero and the boulder lift) advance a little on each run. The camera follows either a
 * dummy object placed between the three characters or the hero, and events switch between them. At
 * FimDaCutscene, ChangeLevel saves progress and starts the stage change, and OnCutsceneEnd
 * restores hero and camera settings.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Scenes;
using MelneTia.Objects;
using MelneTia.Objects.NPCs;
using MelneTia.Objects.Events;
using MelneTia.Objects.GameObjects;
using MelneTia.Engine.Music;
using MelneTia.Objects.Particles;
using Microsoft.Xna.Framework.Graphics;



namespace MelneTia.Engine.Core
{
    class CutScene104End : Cutscene
    {
        /// <summary>
        /// Timeline marks used as event start and end times. Several events use offsets from them,
        /// so moving one mark also moves every event built from it.
        /// </summary>
        int FeiticeiroSaiDaPrisao = 1050;
        int AventureiraSaiDaPrisao = 1370;
        /// <summary>
        /// Has no initializer, so it is 0 and the light quake starts when the cutscene starts. The
        /// shake length below is measured from here up to TerremotoPesado1.
        /// </summary>
        int TerremotoLeve;
        
        int TerremotoPesado1 = 2475;
        int HeroiOlhaPraCima = 2500;

        int ComecamFuga = 3450;
        int HeroiDash0 = 3950;
        int HeroiDash1 = 4450;
        /// <summary>
        /// Lead time for the boulder fall. The blockage is enabled this long before PedraCaindo1,
        /// at 5315 - 530 = 4785.
        /// </summary>
        int DuracaoPedraCaindo = 530;
        int PedraCaindo1 = 5315;
        int FeiticeiroAnda = 6400;
        int LevantaPedraInicio = 8110;
        int FeiticeiroFala = 9250;
        int LevantaPedraFim = 10940;
        int AtravessamPedra = 11985;
        int HeroiDash2 = 12200;
        int PedraCaindo2 = 14350;
        int OlhamPraTras = 14800;
        int FeiticeiroCaido = 14980;
        int FugaFinal = 17625;
        int TerremotoPesado2 = 18200;
        int FimDaCutscene = 20000;


        MelneTia.Objects.NPCs.Princesa _princesa;
        SorcererBoss _feiticeiro;
        /// <summary>
        /// Target that PositionFeiticeiro eases the sorcerer toward. Events change the target
        /// rather than the position, so each move is smoothed by the lerp.
        /// </summary>
        Vector2 _desiredFeiticeiroPosition;
        Object2D _cameraDummy;
        CameraArea _cameraArea;
        GlitchShader _glitchShader;
        List<BubbleGlichPrision> _remainingGlitchPrisions;
        GlitchedWall _glitchWall;
        List<EndgameTerremotoParticleGenerator> _particleGenerators;
        AlienBlockage _alienBlockage;

        /// <summary>
        /// Share of the remaining gap covered on each PositionFeiticeiro run. At 0.05, a 100-unit
        /// gap shrinks to 95 after one run.
        /// </summary>
        float _feiticeiroPositionLerpFactor = .05f;

        public CutScene104End(Rectangle area, string name)
            : base(area, name)
        {
            SoundManager.CreateSound("Pedra caindo", "Content/Sound/Level 10/Pedregulho.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("sorcererFinal", "Content/Sound/Level 10/sorcererFinal.ogg");
            DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("sorcererFinal2", "Content/Sound/Level 10/sorcererFinal2.ogg");
            

        // First, the constructor finds the scene objects by name or type. First() throws if no
        // sorcerer, blockage or glitched wall exists, so the scene must contain one of each.
        _princesa = Sandbox.Self.GetObjectByName<MelneTia.Objects.NPCs.Princesa>("PrincesaBeggining");
            // Puts the princess on the hero's sprite layer so both are drawn on the same layer
            // during the chase.
            Sandbox.Self.MoveObjectToLayer(_princesa, hero.spriteLayer);
            _feiticeiro = Sandbox.Self.GetIObjects<SorcererBoss>().First();
            _feiticeiro.SetHorizontalFlip(SpriteEffects.None);
            _desiredFeiticeiroPosition = _feiticeiro.Position;
            _cameraArea = Sandbox.Self.GetObjectByName<CameraArea>("Camera");
            // Turns off the camera area's condition so it does not steer the camera while the
            // dummy and the hero take turns as the camera target.
            _cameraArea.condition.value = false;
            List<CustomMarker> cms = Sandbox.Self.GetObjects<CustomMarker>();
            // Places the hero at the horizontal centre of the marker named "WiFiRange"; the Y
            // position is left as it was.
            hero.Position.X = cms.Where(cm => cm.name == "WiFiRange").First().area.Center.ToVector2().X;
            hero.ChangeState("idle");

            _remainingGlitchPrisions = Sandbox.Self.GetObjects<BubbleGlichPrision>();
            _particleGenerators = Sandbox.Self.GetObjects<EndgameTerremotoParticleGenerator>();
            _alienBlockage = Sandbox.Self.GetObjects<AlienBlockage>().First();
            _glitchShader = new GlitchShader();
            // Registers the glitch shader among the shaders applied before scaling, for the rest
            // of the scene.
            ShaderManager.preScalingShaders.Add(_glitchShader);
            _glitchWall = Sandbox.Self.GetObjects<GlitchedWall>().First();
            // Invisible camera target. Once linked, the camera tweens toward it at factor 0.15
            // while it sits between the characters.
            _cameraDummy = new Object2D(null);
            Sandbox.Self.camera.tweenFactor = 0.15f;
            Sandbox.Self.AddObject(_cameraDummy);
            Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;
            Sandbox.Self.cameraManager.linkedObject = _cameraDummy;
            // Places the dummy once here so the first camera frame already frames the group,
            // before any timed event has run.
            PositionCameraDummy();

            // Eases the sorcerer toward _desiredFeiticeiroPosition from 0 until PedraCaindo2
            // (14350). After that, gravity and the "pre-morte" state take over.
            AddEvent(() =>
            {
                PositionFeiticeiro();
            },0, PedraCaindo2);


            //Câmera durante terremoto leve
            AddEvent(() => { PositionCameraDummy(); }, 0, HeroiDash2);

            AddEvent(() =>
            {
                // Divides the quake span by 16.6666 to get the shake length. With TerremotoLeve at
                // 0, (2475 - 0) / 16.6666 gives 148.5, which the cast truncates to 148.
                Sandbox.Self.cameraManager.ShakeCamera((int)((TerremotoPesado1 - TerremotoLeve) / 16.6666f), 1);
            }, TerremotoLeve);


            // Terremoto pesado
            AddEvent(() =>
            {
                // The heavy shake lasts until the second heavy quake: (18200 - 2475) / 16.6666
                // gives 943.5, truncated to 943, with intensity 2. The particle generators start
                // at the same moment.
                Sandbox.Self.cameraManager.ShakeCamera((int)((TerremotoPesado2- TerremotoPesado1) / 16.6666f), 2);
                Controller.VibrateController(40);

                _particleGenerators.ForEach(x => x.Enable());

            
            }, TerremotoPesado1);

            //Feiticeiro se solta dos cubos
            AddEvent(() =>
            {
                // Prison indices follow the order GetObjects returned them in: index 0 frees the
                // sorcerer and index 1 the princess, so the scene needs at least two prisons.
                _remainingGlitchPrisions[0].Disappear();
            }, FeiticeiroSaiDaPrisao);
            AddEvent(() =>
            {

                _feiticeiro.ChangeState("hurt", true);
                // Drops the sorcerer's target 30 units down, which the XNA Y axis treats as
                // downward. PositionFeiticeiro then lowers him gradually instead of snapping him
                // down.
                _desiredFeiticeiroPosition += new Vector2(0, 30);
            }, FeiticeiroSaiDaPrisao);
            AddEvent(() =>
            {
                _feiticeiro.ChangeState("idle", true);

            }, FeiticeiroSaiDaPrisao + 300, FeiticeiroSaiDaPrisao + 500);

            // Holds LEFT input on the hero for the window 1350 to 1550, the same window in which
            // the sorcerer is forced back to idle.
            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, FeiticeiroSaiDaPrisao + 300, FeiticeiroSaiDaPrisao + 500));


            //Aventureira se solta dos cubos
            AddEvent(() =>
            {
                _remainingGlitchPrisions[1].Disappear();
            }, AventureiraSaiDaPrisao - 200);
            AddEvent(() =>
            {
                // The princess starts falling only when gravity is enabled here, together with the
                // jump state, 200 after her prison disappears.
                _princesa.ApplyGravity = true;
                _princesa.ChangeState(MelneTia.Objects.NPCs.Princesa.PrincesaStates.Jump);
            }, AventureiraSaiDaPrisao);
            AddEvent(() =>
            {
                hero.animation.flip = SpriteEffects.None;
                _princesa.TurnLeft();
            }, AventureiraSaiDaPrisao + 500);

            // Holds RIGHT input for 1870 to 2070, right after the hero's sprite is reset to face
            // unflipped.
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, AventureiraSaiDaPrisao + 500, AventureiraSaiDaPrisao + 700));
            AddEvent(() =>
            {
                _glitchWall.GlitchWall();
            }, AventureiraSaiDaPrisao + 800);

            //Muda forma a camera
            AddEvent(() =>
            {
                // From 2170 on, the camera area follows only Y and ignores the hero's X.
                _cameraArea.onlyY = true;
                _cameraArea.ignoreHeroX = true;
            }, AventureiraSaiDaPrisao + 800);

            //Olha pra cima pouco antes de fugir
            AddEvent(() =>
            {
                hero.ChangeState("olhandoCima");
            }, TerremotoPesado1);

            //Dá flip na personagem no meio do look around
            AddEvent(() =>
            {
                // Mid-point of the look-around: (2475 + 3450) / 2 is 5925 / 2, which integer
                // division makes 2962.
                hero.animation.flip = SpriteEffects.FlipHorizontally;
            }, (TerremotoPesado1 + ComecamFuga) / 2);

            //Começa a correr
            AddEvent(() =>
            {
                hero.animation.flip = SpriteEffects.None;

                Sandbox.Self.camera.tweenFactor = 0.07f;
                // The hero becomes the camera target at ComecamFuga, with a slower tween (0.07)
                // than the dummy's 0.15.
                Sandbox.Self.cameraManager.linkedObject = hero;
            }, ComecamFuga);
            AddEvent(() =>
            {
                hero.ChangeState("idle");

            }, ComecamFuga + 100);

            AddEvent(() =>
            {
                // From 3550 until PedraCaindo1, issues LEFT or RIGHT input every run until the
                // hero is within 10 units of 10 past the glitched wall's left edge.
                PositionHero(_glitchWall.collisionBounds.Left + 10);
            }, ComecamFuga + 100, PedraCaindo1);



          

            AddEvent(() => 
            {
                Sandbox.Self.cameraManager.ShakeCamera((int)((TerremotoPesado1 - TerremotoLeve) / 16.6666f), 1);

            },TerremotoLeve);

            AddEvent(() =>
            {
                hero.isDashAvaible = true;
                // Sets dash availability before queuing the dash command, so the queued dash can
                // be used.
                commandList.Add(new CutsceneCommand(KeyAction.Command.DASH, 0));
            }, HeroiDash0);


            //Script de correr e evitar o pedregulho
            AddEvent(() =>
            {
                _princesa.TurnRight();
            }, HeroiDash1 + 75);
            AddEvent(() =>
            {
                hero.isDashAvaible = true;
                commandList.Add(new CutsceneCommand(KeyAction.Command.DASH, 0));
                _princesa.SpeedMode = MelneTia.Objects.NPCs.Princesa.PrincesaSpeeds.VERYFAST;
            }, HeroiDash1);

            AddEvent(() => 
            {
                // Keeps pushing the princess right from 4650 to 5315, but holds her still once she
                // is in the Espanto state.
                if (_princesa.CurrentState != MelneTia.Objects.NPCs.Princesa.PrincesaStates.Espanto)
                {
                    MovePrincessToRight();
                }
                else
                {
                    StopPrincess();

                }

                
            }, HeroiDash1 + 200, PedraCaindo1);



            // CAI O PEDREGULHO
            AddEvent(()=> 
            {
                // The blockage is enabled with a null argument at 4785, DuracaoPedraCaindo before
                // the impact mark.
                _alienBlockage.Enable(null);
            }, PedraCaindo1 - DuracaoPedraCaindo);
            
            // Added straight to eventList instead of through AddEvent, at a single time 40 after
            // the impact (5355).
            eventList.Add(new CutsceneEvent(() =>
            {
                SoundManager.PlaySceneSoundFX("Pedra caindo");
            }, PedraCaindo1 + 40));

            AddEvent(() => 
            {
                StopPrincess();
                _princesa.ChangeState(MelneTia.Objects.NPCs.Princesa.PrincesaStates.Espanto);
                hero.ChangeState("assustado2");
                // Zeroes the hero's velocity together with the frightened state so the hero stands
                // still for the reaction at 5415.
                hero.Velocity = Vector2.Zero;
            },PedraCaindo1+100);
            AddEvent(() =>
            {
                _princesa.ChangeState(MelneTia.Objects.NPCs.Princesa.PrincesaStates.IdleFront);

            }, PedraCaindo1 + 800);


            //Faz o feiticeiro andar em direção ao heroi
            AddEvent(() =>
            {
                // Steps the target at most 3 units per run toward 100 left of the hero, keeping
                // its Y, between 6100 and 8010. The eased position then follows the target.
                _desiredFeiticeiroPosition = _desiredFeiticeiroPosition.StepTowards(new Vector2(hero.Position.X - 100, _desiredFeiticeiroPosition.Y), 3);
            }, FeiticeiroAnda - 300, LevantaPedraInicio - 100   );



            //Levanta-pedra

            AddEvent(() =>
            {
                _feiticeiro.ChangeState("cutsceneLevantaPedra", true);

            }, LevantaPedraInicio);


            //Pedra sobe com feiticeiro
            float pedraProgress = 0;
            AddEvent(() =>
            {
                // Climbs 1 unit per run toward -80. For example, after 30 runs it is -30.
                pedraProgress = pedraProgress.StepTowards(-80, 1);
                _feiticeiro.offsetY = RNG.NextInt(-1, 1);
                // The blockage is set to falling with zero fall velocity on every run, so it stays
                // in place while only its draw offset moves.
                _alienBlockage.FallVelocity = Vector2.Zero;
                _alienBlockage.Falling = true;
                _alienBlockage.drawOffset.Y = pedraProgress + RNG.NextFloat(-2, 2);
                // Adds up to 2 units of jitter, then clamps the offset to between -200 and 0 so
                // the rock is never drawn below its resting place.
                _alienBlockage.drawOffset.Y = MathHelper.Clamp(_alienBlockage.drawOffset.Y, -200, 0);
            }, LevantaPedraInicio, PedraCaindo2);


            AddEvent(() =>
            {
                DisconectedMelodyEventManager.PlayDisconectedEvent("sorcererFinal", ChannelGroupManager.MusicVoices);

            }, FeiticeiroFala);


            //Eroina olha pra trás do nada
            AddEvent(() =>
            {
                hero.animation.flip = SpriteEffects.FlipHorizontally;

            }, FeiticeiroFala+400);


            AddEvent(() =>
            {
                _princesa.FlipTurn();
            }, FeiticeiroFala + 200);


            AddEvent(() =>
            {
                hero.animation.flip = SpriteEffects.None;


                // Queues RIGHT input on each run from AtravessamPedra (11985) to 14750 and keeps
                // the princess moving right at FAST speed.
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));


                _princesa.SpeedMode = MelneTia.Objects.NPCs.Princesa.PrincesaSpeeds.FAST;
                MovePrincessToRight();
            }, AtravessamPedra, OlhamPraTras-50);

            AddEvent(() =>
            {
                _princesa.SpeedMode = MelneTia.Objects.NPCs.Princesa.PrincesaSpeeds.VERYFAST;

            }, HeroiDash2);


            // Three dashes 500 apart: 12200, 12700 and 13200. i is read only when the time
            // argument is computed, not inside the lambda.
            for(int i = 0; i < 3; i++)
            {
                AddEvent(() => 
                {
                    commandList.Add(new CutsceneCommand(KeyAction.Command.DASH, 0));
                }, HeroiDash2 + 500 * i);
            }

            AddEvent(() =>
            {
                // Scheduled at 14650, 300 after the easing and the rock lift stop at PedraCaindo2,
                // so gravity moves the sorcerer from then on.
                _feiticeiro.ApplyGravity = true;
                _feiticeiro.ChangeState("pre-morte", true);
            }, PedraCaindo2 + 300);

            eventList.Add(new CutsceneEvent(() =>
            {
                SoundManager.PlaySceneSoundFX("Pedra caindo");
            }, PedraCaindo2));

            AddEvent(() =>
            {
                StopPrincess();
                _princesa.TurnLeft();
                hero.animation.flip = SpriteEffects.FlipHorizontally;

            },OlhamPraTras);

            //Camera fica em cima do feiticeiro
            AddEvent(() =>
            {
                // Re-links the camera to the dummy at 15100. The dummy stopped being repositioned
                // at HeroiDash2, so the camera settles on its last position.
                Sandbox.Self.cameraManager.linkedObject = _cameraDummy;
            }, OlhamPraTras + 300);

            //Musica dele malevola de vingança!!!
            AddEvent(() =>
            {
                DisconectedMelodyEventManager.PlayDisconectedEvent("sorcererFinal2", ChannelGroupManager.MusicVoices);

            }, OlhamPraTras + 1500);

            AddEvent(() =>
            {
                // Final quake shake: (20000 - 18200) / 16.6666 gives about 108 with intensity 5,
                // and it lasts to the end of the cutscene. The particle generators are enabled
                // again at the same moment.
                Sandbox.Self.cameraManager.ShakeCamera((int)((FimDaCutscene - TerremotoPesado2) / 16.6666f), 5);

                _particleGenerators.ForEach(x => x.Enable());
            }, TerremotoPesado2);


            AddEvent(() =>
            {
                hero.animation.flip = SpriteEffects.None;
            }, FugaFinal-50);



            AddEvent(() =>
            {
                _princesa.TurnRight();
            }, FugaFinal);


            //Câmera se volta pra heroina
            AddEvent(() =>
            {
                // Hands the camera back to the hero at 17325, with the slowest tween used in the
                // scene (0.05).
                Sandbox.Self.camera.tweenFactor = 0.05f;
                Sandbox.Self.cameraManager.linkedObject = hero;
            }, FugaFinal - 300);

            AddEvent(() =>
            {
                hero.animation.flip = SpriteEffects.FlipHorizontally;
                hero.ChangeState("confuso");
            }, FugaFinal + 100);
            AddEvent(() =>
            {
                _princesa.ChangeState(MelneTia.Objects.NPCs.Princesa.PrincesaStates.Preocupada);

            }, FugaFinal + 150);
            AddEvent(() =>
            {
                _princesa.SpeedMode = MelneTia.Objects.NPCs.Princesa.PrincesaSpeeds.FAST;
                _princesa.ChangeState(MelneTia.Objects.NPCs.Princesa.PrincesaStates.Idle);
                hero.ChangeState("idle");

                // At 18625, idle state and FAST speed are set before pushing the princess right;
                // VERYFAST follows at 19125.
                MovePrincessToRight();
            }, FugaFinal + 1000);
            AddEvent(() =>
            {
                hero.animation.flip = SpriteEffects.None;
            }, FugaFinal + 1050);

            // Dash times shrink their spacing: i = 1 gives 17625 + 600 + 500 - 10 = 18715, i = 2
            // gives 19185 and i = 3 gives 19635, so the gaps are 470, 450 and so on.
            for (int i = 1; i < 8; i++)
            {
                AddEvent(() =>
                {
                    commandList.Add(new CutsceneCommand(KeyAction.Command.DASH, 0));
                }, FugaFinal + 600 + 500 * i - 10 * i * i);
            }
            

            AddEvent(() => 
            {
                _princesa.SpeedMode = MelneTia.Objects.NPCs.Princesa.PrincesaSpeeds.VERYFAST;

            }, FugaFinal + 1500);

            AddEvent(()=> 
            {
                ChangeLevel();
            }, FimDaCutscene);
        }

        /// <summary>
        /// Runs at FimDaCutscene. It marks the current world beaten and sets the "TrueEnding"
        /// switch on the stage save, makes that save the current one and writes it. It then sets
        /// the next stage and world values and the checkpoint, and flags changingStage so the stage
        /// change starts.
        /// </summary>
        private void ChangeLevel()
        {
            Controller.VibrateController(0);
            Sandbox.Self.nextWorld = Sandbox.Self.currentWorld;
            // The switch name includes the world number; for world 10 it is "world10Beaten".
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("world" + Sandbox.Self.currentWorld + "Beaten", true);
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("TrueEnding", true);
            Save.CurrentSave = Save.StageSave;
            Save.SaveGame();
            Sandbox.Self.nextStage = -2;
            Sandbox.Self.nextWorld = -3;

            Sandbox.Self.checkPoint = 1;
            Sandbox.Self.changingStage = true;
            Sandbox.Self.drawAlpha = -6;
        }
        /// <summary>
        /// Each call moves the hero one step toward finalPositionX by queuing LEFT or RIGHT. For
        /// example, at X 500 with a target of 480 the distance is 20, which is over 10, so LEFT is
        /// queued. Within range it queues nothing and, if setRaiva is true, stops the hero and
        /// switches to the rage state.
        /// </summary>
        public void PositionHero(float finalPositionX,int minDistanceToDestination =10, bool setRaiva = false)
        {
            float distanceToDesiredPosition = MathHelper.Distance(hero.Position.X, finalPositionX);
            
            if (distanceToDesiredPosition > minDistanceToDestination)
            {
                KeyAction.Command command = hero.Position.X > finalPositionX ? KeyAction.Command.LEFT : KeyAction.Command.RIGHT;
                commandList.Add(new CutsceneCommand(command));
            }

            else
            {
                if (setRaiva)
                {
                    hero.Velocity = Vector2.Zero;
                    hero.ChangeState("cutscene-raiva");
                }
            }
        }
        /// <summary>
        /// Each call drives the princess toward finalPositionX through her virtual stick, turning
        /// her to face the target and setting FAST speed. Within minDistanceToDestination it zeroes
        /// the stick, which stops input without touching her velocity.
        /// </summary>
        public void PositionPrincesa(float finalPositionX, int minDistanceToDestination = 10)
        {
            float distanceToDesiredPosition = MathHelper.Distance(_princesa.Position.X, finalPositionX);
            
            if (distanceToDesiredPosition > minDistanceToDestination)
            {
                bool toRight = _princesa.Position.X > finalPositionX ? false : true;
                if (toRight)
                {
                    _princesa.TurnRight();
                }
                else
                {
                    _princesa.TurnLeft();
                }
                _princesa.SpeedMode = MelneTia.Objects.NPCs.Princesa.PrincesaSpeeds.FAST;
                _princesa.VirtualHorizontalAnalogicStickX = toRight? 1: -1;
            }
            else
            {
                _princesa.VirtualHorizontalAnalogicStickX = 0;


            }
        }
        /// <summary>
        /// Same decision as PositionPrincesa: if she is farther than the minimum distance, it turns
        /// her toward the target, sets FAST speed and pushes the stick. Otherwise it zeroes the
        /// stick.
        /// </summary>
        public void PositionPrincesaAssustada(float finalPositionX, int minDistanceToDestination = 10)
        {
            float distanceToDesiredPosition = MathHelper.Distance(_princesa.Position.X, finalPositionX);
            
            if (distanceToDesiredPosition > minDistanceToDestination)
            {
                bool toRight = _princesa.Position.X > finalPositionX ? false : true;
                if (toRight)
                {
                    _princesa.TurnRight();
                }
                else
                {
                    _princesa.TurnLeft();
                }
                _princesa.SpeedMode = MelneTia.Objects.NPCs.Princesa.PrincesaSpeeds.FAST;
                _princesa.VirtualHorizontalAnalogicStickX = toRight? 1: -1;
            }
            else
            {
                _princesa.VirtualHorizontalAnalogicStickX = 0;
            }

        }

        /// <summary>
        /// Weights the dummy half toward the sorcerer and a quarter toward each of the other two.
        /// For hero (0,0), princess (100,0) and sorcerer (200,0), the midpoint is (50,0) and the
        /// dummy lands at (125,15).
        /// </summary>
        private void PositionCameraDummy()
        {
            Vector2 posPM = Vector2.Lerp(hero.Position, _princesa.Position, .5f);
            _cameraDummy.Position = Vector2.Lerp(posPM, _feiticeiro.Position, .5f) + new Vector2(0, 15);
        }
        private void PositionFeiticeiro()
        {
            _feiticeiro.Position = Vector2.Lerp(_feiticeiro.Position, _desiredFeiticeiroPosition, _feiticeiroPositionLerpFactor);
        }
        private void MovePrincessToLeft()
        {
            _princesa.VirtualHorizontalAnalogicStickX = -1;
        }
        private void MovePrincessToRight()
        {
            _princesa.VirtualHorizontalAnalogicStickX = 1;
        }
        /// <summary>
        /// Clears both the stick and horizontal velocity, so no X speed is left over when she
        /// stops.
        /// </summary>
        private void StopPrincess()
        {
            _princesa.VirtualHorizontalAnalogicStickX = 0;
            _princesa.Velocity.X = 0;
        }



        /// <summary>
        /// Restores gravity and the idle state, returns the camera to FORWARD horizontal mode with
        /// no override and follows the hero. It also clears the sorcerer's crossbow lock and the
        /// camera area's onlyX flag.
        /// </summary>
        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity =         true;
            hero.ChangeState("idle", true);
            Sandbox.Self.cameraManager.horizontalState = CameraManager.HorizontalState.FORWARD;
            Sandbox.Self.cameraManager.overrideHorizontalState = null;
            Sandbox.Self.cameraManager.linkedObject = hero;
            hero.ChangeState("Idle");

            _feiticeiro.crossbowLock = false;

            _cameraArea.onlyX = false;
        }
    }
}
