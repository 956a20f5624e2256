/*
 * Runs the long post-battle cutscene with the hero, the princess and the sorcerer boss, all timed
 * against a music-derived offset. The constructor looks up the scene objects, parks the camera on
 * a dummy object over the arena, shifts every stage time by the offset and queues events and hero
 * commands. Several events only change the sorcerer's target position and lerp factor, and
 * PositionFeiticeiro eases him toward that target over the whole scene. The secret-passage event
 * sets a flag and a countdown that Update turns into one GlitchWall call. At the end, HeroWalkDoor
 * steers the hero to the stage door, presses UP and ends the scene.
 */
using MelneTia.Core;
using MelneTia.Engine.Music;
using MelneTia.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using Command = MelneTia.Core.KeyAction.Command;

namespace MelneTia.Engine.Core
{
    class CutScene102PostGorila : Cutscene
    {
        /// <summary>
        /// Stage times in milliseconds before the offset is added. HeroiSePosiciona starts at 0, so
        /// the hero's first move lands on the offset itself.
        /// </summary>
        int HeroiSePosiciona;
        int PincesaSePosiciona = 2200;
        int FeiticiroSePosiciona = 6000;
        int FeiticeiroViraEsquerda = 8000;
        int FeiticeiroViraDireita = 17034;
        int HeroiExijeExplicacoes = 16994;
        int HeroiSIM = 25088;
        int HeroiCausouMeuFim = 26718;
        int HeroiDepoisSumiu = 31388;
        int FeiticeiroLentamenteProHeroi = 33882;
        int PrincesaQueOutroMal = 46076;
        int HeroiEOndeEleEsta = 53101;
        int HeroiComRaivaOlhoFechado = 56471;
        int HeroiEsquerdaComRaiva = 62471;
        int HeroiAndaProPortal = 64771;
        int FimDaCutscene = 75000;

        /// <summary>
        /// Target that PositionFeiticeiro eases the sorcerer toward. Events overwrite it, and its
        /// starting value is the sorcerer's position at construction.
        /// </summary>
        Vector2 _desiredFeiticeiroPosition;
        SorcererBoss _sorcererBoss;
        Object2D _cameraDummy;
        Princesa _princesa;
        int _countShowWall;
        bool _canShowWall;
        Rectangle _arena;
        GlitchedWall _glitchedWall;
        FinishStageDoor _finishStageDoor;

        /// <summary>
        /// Share of the remaining gap the sorcerer closes on each PositionFeiticeiro call. At 0.01,
        /// a 200-pixel gap shrinks by 2 pixels.
        /// </summary>
        float _feiticeiroPositionLerpFactor = 0.01f;
        public CutScene102PostGorila(Rectangle area, string name) : base(area, name)
        {
            uint music_pos = 0;
            MusicManager.Self.musicBaseChannel.getPosition(out music_pos, TIMEUNIT.MS);

            // Offset from a fixed 2823 ms mark plus a 100 margin. At position 2000 this is 923. At
            // position 3500 it is -577, and Abs makes it 577.
            int timeForReleaseChannel = 1000 * 2 + 823 - (int)music_pos + 100;
            timeForReleaseChannel = System.Math.Abs(timeForReleaseChannel);

            // Only when the offset is below verificationOffset does the melody move to the next
            // event, started at that same offset.
            if (timeForReleaseChannel < MusicManager.Self.verificationOffset)
            {
                MusicManager.Self.currentEvent.melodyChannel.stop();
                MusicManager.Self.TryPlayNextEvent();
                MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)timeForReleaseChannel, TIMEUNIT.MS);
            }

            // Every stage gets the same shift, so the gaps between stages stay as written.
            HeroiSePosiciona += timeForReleaseChannel;
            PincesaSePosiciona += timeForReleaseChannel;
            FeiticiroSePosiciona += timeForReleaseChannel;
            FeiticeiroViraEsquerda += timeForReleaseChannel;
            FeiticeiroViraDireita += timeForReleaseChannel;
            HeroiExijeExplicacoes += timeForReleaseChannel;
            HeroiSIM += timeForReleaseChannel;
            HeroiCausouMeuFim += timeForReleaseChannel;
            HeroiDepoisSumiu += timeForReleaseChannel;
            FeiticeiroLentamenteProHeroi += timeForReleaseChannel;
            PrincesaQueOutroMal += timeForReleaseChannel;
            HeroiEOndeEleEsta += timeForReleaseChannel;
            FimDaCutscene += timeForReleaseChannel;
            HeroiComRaivaOlhoFechado += timeForReleaseChannel;
            HeroiEsquerdaComRaiva += timeForReleaseChannel;
            HeroiAndaProPortal += timeForReleaseChannel;
               
            _princesa = Sandbox.Self.GetObjectByName<Princesa>("PrincesaArena");
            var objects = Sandbox.Self.GetObjects<CustomMarker>();
            // First throws if there is no CustomMarker named Arena. The arena's center places the
            // camera dummy.
            _arena = objects.Where(cm => cm.name == "Arena").First().area;
            _glitchedWall = Sandbox.Self.GetObjectByName<GlitchedWall>("GlitchedWall1");
            // With no SorcererBoss, FirstOrDefault gives null and the next line throws.
            _sorcererBoss = Sandbox.Self.GetObjects<SorcererBoss>().FirstOrDefault();
            _desiredFeiticeiroPosition = _sorcererBoss.Position;
            _finishStageDoor = Sandbox.Self.GetObjects<FinishStageDoor>().First();

            // The camera follows this parentless dummy instead of the hero, centered horizontally,
            // so events can pan the view by moving it.
            _cameraDummy = new Object2D(null);
            _cameraDummy.Position = _arena.Center.ToVector2();
            _cameraDummy.Position.Y += 40;
            Sandbox.Self.AddObject(_cameraDummy);
            Sandbox.Self.cameraManager.linkedObject = _cameraDummy;
            Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;

            SwitchManager.local.SetSwitch("10e2gorila", false);
               

            // Registered with a start and an end time, so the sorcerer's easing spans the whole
            // scene up to FimDaCutscene.
            AddEvent(PositionFeiticeiro, 0, FimDaCutscene);

            AddEvent(() => {
                hero.ChangeState("idle");
            }, HeroiSePosiciona);
            commandList.Add(new CutsceneCommand(Command.LEFT, HeroiSePosiciona, HeroiSePosiciona + 180));

            AddEvent(() => {
                hero.ChangeState("cutscene-raiva");
                hero.Velocity = Vector2.Zero;
            }, HeroiExijeExplicacoes + 180);


            AddEvent(() => {
                _princesa.TurnRight();
            }, PincesaSePosiciona);

            AddEvent(() => {
                _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL;
            }, PincesaSePosiciona);
            // The princess walks right from PincesaSePosiciona until StopPrincess releases her
            // virtual stick 220 ms later. The same turn, speed, move and stop pattern repeats
            // later with other durations.
            AddEvent(MovePrincessToRight, PincesaSePosiciona);
            AddEvent(StopPrincess, PincesaSePosiciona + 220);

            /// **************
            /// Feiticeiro
            /// **************
            AddEvent(() => {
                // Only the target moves: PositionFeiticeiro then lowers the sorcerer by 40 pixels
                // gradually.
                _desiredFeiticeiroPosition.Y += 40;
            }, FeiticiroSePosiciona);

            AddEvent(() => {
                _sorcererBoss.SetHorizontalFlip(SpriteEffects.FlipHorizontally);
            }, FeiticiroSePosiciona);
            

            AddEvent(() => {
                hero.ChangeState("idle");
            }, HeroiExijeExplicacoes);
            commandList.Add(new CutsceneCommand(Command.LEFT, HeroiExijeExplicacoes, HeroiExijeExplicacoes + 150));

            AddEvent(() => {
                hero.ChangeState("cutscene-raiva");
                hero.Velocity = Vector2.Zero;
            }, HeroiExijeExplicacoes + 150);

           

            AddEvent(() => {
                _sorcererBoss.SetHorizontalFlip(SpriteEffects.None);
            }, FeiticeiroViraDireita);

            AddEvent(() => {
                hero.Velocity.Y = -2f;
            }, HeroiSIM);

            AddEvent(() => {
                hero.ChangeState("idle");
            }, HeroiCausouMeuFim);
            commandList.Add(new CutsceneCommand(Command.RIGHT, HeroiCausouMeuFim, HeroiCausouMeuFim + 160));

            AddEvent(() => {
                hero.ChangeState("cutscene-apatico");
                hero.Velocity = Vector2.Zero;
            }, HeroiCausouMeuFim + 160);

            AddEvent(() => {
                hero.ChangeState("idle");
            }, HeroiDepoisSumiu);
            commandList.Add(new CutsceneCommand(Command.LEFT, HeroiDepoisSumiu, HeroiDepoisSumiu + 160));

            AddEvent(() => {
                hero.ChangeState("cutscene-raiva");
                hero.Velocity = Vector2.Zero;
            }, HeroiDepoisSumiu + 160);

            // The target is computed once, 35% of the way from the sorcerer to the hero at that
            // moment. It is not updated as either of them moves.
            AddEvent(() => {
                _feiticeiroPositionLerpFactor = 0.02f;
                _desiredFeiticeiroPosition = Vector2.Lerp(_sorcererBoss.Position, hero.Position, 0.35f);
            }, FeiticeiroLentamenteProHeroi);

            AddEvent(() => {
                _princesa.TurnRight();
            }, PrincesaQueOutroMal);

            AddEvent(() => {
                _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL;
            }, PrincesaQueOutroMal);
            AddEvent(MovePrincessToRight, PrincesaQueOutroMal);
            AddEvent(StopPrincess, PrincesaQueOutroMal + 250);

            AddEvent(() => {
                _sorcererBoss.SetHorizontalFlip(SpriteEffects.FlipHorizontally);
            }, PrincesaQueOutroMal + 300);

            // The sorcerer heads 60% of the way toward the princess horizontally, and keeping his
            // current Y makes the glide level.
            AddEvent(() => {
                _feiticeiroPositionLerpFactor = 0.02f;
                _desiredFeiticeiroPosition = Vector2.Lerp(_sorcererBoss.Position, _princesa.Position, 0.6f);
                _desiredFeiticeiroPosition.Y = _sorcererBoss.Position.Y;
            }, PrincesaQueOutroMal + 1200);

            AddEvent(() => {
                hero.ChangeState("idle");
            }, HeroiEOndeEleEsta);
            commandList.Add(new CutsceneCommand(Command.LEFT, HeroiEOndeEleEsta, HeroiEOndeEleEsta + 250));

            AddEvent(() => {
                _sorcererBoss.SetHorizontalFlip(SpriteEffects.None);
            }, HeroiEOndeEleEsta, HeroiEOndeEleEsta + 300);

            AddEvent(() => {
                _feiticeiroPositionLerpFactor = 0.01f;
                // A factor of 1.5 goes past the hero. With the sorcerer at X 100 and the hero at X
                // 300, the target X is 100 + 1.5 * 200 = 400, and it is raised 60 above the
                // sorcerer.
                _desiredFeiticeiroPosition = Vector2.Lerp(_sorcererBoss.Position, hero.Position, 1.5f);
                _desiredFeiticeiroPosition.Y = _sorcererBoss.Position.Y-60;
            }, HeroiEOndeEleEsta + 1000);

            AddEvent(() => {
                _princesa.TurnRight();
            }, HeroiEOndeEleEsta + 1400);

            AddEvent(() => {
                _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL;
            }, HeroiEOndeEleEsta + 1400);
            AddEvent(MovePrincessToRight, HeroiEOndeEleEsta + 1400);
            AddEvent(StopPrincess, HeroiEOndeEleEsta + 1400 + 1100);

            AddEvent(() => {
                // Over this span the camera dummy steps 1 pixel per call toward a point 150 right
                // of the sorcerer.
                _cameraDummy.Position.X = _cameraDummy.Position.X.StepTowards(_sorcererBoss.Position.X + 150, 1);

                // Fires once, when the sorcerer's left edge passes the hero's X. _canShowWall
                // blocks repeats and starts the Update countdown to GlitchWall.
                if (_sorcererBoss.collisionBounds.Left > hero.Position.X && !_canShowWall)
                {
                    hero.animation.flip = SpriteEffects.None;
                    _sorcererBoss.ChangeState("cutsceneOpenSecretPassage",true);

                    _canShowWall = true;
                    _countShowWall = 30;
                }

            }, HeroiEOndeEleEsta+1200, HeroiEOndeEleEsta + 4000);



            //tem mais algo pra falar
            AddEvent(() => {
                hero.animation.flip = SpriteEffects.FlipHorizontally;
                hero.ChangeState("cutscene-olhosFechadosComRaiva");
            }, HeroiComRaivaOlhoFechado);

            // Ranged event: each call re-reads both positions, so the target X keeps sliding to
            // 80% of the current gap to the princess, 40 above her.
            AddEvent(() => {
                _feiticeiroPositionLerpFactor = 0.01f;
                _desiredFeiticeiroPosition.X = MathHelper.Lerp(_sorcererBoss.Position.X, _princesa.Position.X, 0.8f);
                _desiredFeiticeiroPosition.Y = _princesa.Position.Y-40;

            }, HeroiComRaivaOlhoFechado+2600, FimDaCutscene);

            // Net offset is +1000 ms, and the move right starts at +1500.
            AddEvent(() => {
                _princesa.TurnRight();
            }, HeroiComRaivaOlhoFechado + 4000 -3000);

            AddEvent(() => {
                _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL;
            }, HeroiComRaivaOlhoFechado  + 4000 - 3000);
            AddEvent(MovePrincessToRight, HeroiComRaivaOlhoFechado + 4500 - 3000);

            //terminou

            AddEvent(() => {
                hero.animation.flip = SpriteEffects.None;
                hero.ChangeState("cutscene-raiva");
            }, HeroiEsquerdaComRaiva); 



            AddEvent(() => {
                hero.ChangeState("idle");
            }, HeroiAndaProPortal);
            // Ranged until FimDaCutscene, so HeroWalkDoor is called repeatedly until it ends the
            // scene itself.
            AddEvent(HeroWalkDoor, HeroiAndaProPortal, FimDaCutscene);
        }
    
        /// <summary>
        /// Each call removes the sorcerer and the princess and eases the camera 2% toward the hero.
        /// It then queues one step toward a point 8 pixels right of the door's center. With the
        /// hero at X 300 and the door center at 200, the target is 208 and the distance is 92, so
        /// LEFT is queued.
        /// </summary>
        public void HeroWalkDoor()
        {
            _sorcererBoss.kill = true;
            _princesa.kill = true;

            _cameraDummy.Position.X = MathHelper.Lerp(_cameraDummy.Position.X, hero.Position.X, 0.02f);
            int finalPositionX = _finishStageDoor.collisionBounds.Center.X + 8;
            float distanceToDestination = MathHelper.Distance(hero.Position.X, finalPositionX);

            // Within 10 pixels the hero presses UP at the door and the scene is marked ended.
            // Otherwise it keeps stepping.
            if (distanceToDestination > 10)
            {
                Command direction = hero.Position.X > finalPositionX ? Command.LEFT : Command.RIGHT;
                commandList.Add(new CutsceneCommand(direction, 0));
            }
            else
            {
                commandList.Add(new CutsceneCommand(Command.UP, 0));
                cutSceneEnded = true;
            }
        }

        void PositionFeiticeiro()
        {
            // Moves a fixed share of the remaining distance, so the sorcerer slows as he nears the
            // target and never quite reaches it.
            _sorcererBoss.Position = Vector2.Lerp(_sorcererBoss.Position, _desiredFeiticeiroPosition, _feiticeiroPositionLerpFactor);
                
        }

        public override void Update(GameTime gameTime)
        {
       
            if (_canShowWall)
            {
                // The post-decrement compares the old value. Starting at 30, the 31st check fires
                // GlitchWall. After that the counter is negative, so the wall is glitched only
                // once.
                if (_countShowWall-- == 0)
                {
                    _glitchedWall.GlitchWall();
                }
            }

            base.Update(gameTime);
        }

        void MovePrincessToLeft()
        {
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
        /// Turns the hero's gravity back on when the scene ends.
        /// </summary>
        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
        }

    }
}
