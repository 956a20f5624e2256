/*
 * Scripts an opening cutscene on a fixed timeline. The constructor looks up the princess, the
 * sorcerer boss, a slow-down marker and two alien doors in the current Sandbox scene, then
 * registers timed actions that move, turn and animate them. A single-offset action fires once,
 * while one given a start and an end runs across that window, which is how the lerp helpers ease
 * positions a little per call. The hero is steered by queued CutsceneCommand moves, the princess
 * by her virtual stick, and the sorcerer by direct position writes. OnCutsceneEnd hands the camera
 * and the hero back to normal play.
 */
using System.Linq;
using MelneTia.Core;
using MelneTia.Objects;
using MelneTia.Objects.Bosses;
using MelneTia.Objects.Events;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core
{
    class CutScene103Beggining : Cutscene
    {
        #region Props
        /// <summary>
        /// Fraction of the remaining gap that PositionFeiticeiro closes per call; later events
        /// raise it to 0.05 and 0.03 for quicker moves. At 0.01, a 30-unit gap becomes 29.7 after
        /// one call.
        /// </summary>
        float _feiticeiroPositionLerpFactor = 0.01f;

        /// <summary>
        /// Target that PositionFeiticeiro eases toward; it is kept equal to the sorcerer's position
        /// until 23415, so the easing starts without a jump.
        /// </summary>
        Vector2 _desiredFeiticeiroPosition;
        private Princesa _princesa;
        private SorcererBoss _feiticeiro;
        /// <summary>
        /// Camera tween factor captured before this cutscene sets 0.15, and restored in
        /// OnCutsceneEnd.
        /// </summary>
        private float _storedTweenFactor;
        CustomMarker _slowArea;
        Object2D _cameraDummy;
        AlienDoor _portaPrincesa;
        AlienDoor _portaFeiticeiro;
        #endregion
        #region Timeline
        /// <summary>
        /// Timeline offsets where each beat starts; the triggers below add small deltas to them.
        /// </summary>
        int PrincesaEHeroiSePosicionam = 7805;
        int PrincesaConfusaEscuro = 10555;
        int FericireiroEscuroViraEsquerda = 10805;
        int FeiticeiroEscuroViraDireita = 11655;
        int FeiticeiroAcendeALuz = 14105;
        int PrincesaAndaTresPortas = 15610;
        int FeiticeiroSeViraPortas = 20210;
        int HeroiNaoConfia = 23615;
        int FeiticeiroArrependido = 28015;
        int HeroiAmeacaFeiticeiro = 31220;
        int PrincesaAcalmaOsAnimos = 35070;
        int PrincesaEntraNaPorta = 40024;
        int FeiticeiroEntraNaPorta = 44024;
        int FimDaCutscene = 46829;

        #endregion
        public CutScene103Beggining(Rectangle area, string name)
            : base(area, name)
        {
            // Read before the checkpoint test, so even on the early-return path it holds the
            // camera's untouched value.
            _storedTweenFactor = Sandbox.Self.camera.tweenFactor;
            // Any checkpoint above zero marks the cutscene as ended and returns before any lookup
            // or event is registered.
            if (Sandbox.Self.checkPoint > 0)
            {
                cutSceneEnded = true;
                return;
            }
            Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;
            _princesa = Sandbox.Self.GetObjectByName<Princesa>("PrincesaBeggining");
            _feiticeiro = Sandbox.Self.GetIObjects<SorcererBoss>().First();
            // Hero and princess both start falling at Y velocity 8; the first trigger copies the
            // hero's velocity onto the sorcerer so all three drop together.
            hero.Velocity.Y = 8;
            hero.Velocity.X = 0;
            _feiticeiro.SetHorizontalFlip(SpriteEffects.FlipHorizontally);
            _princesa.ChangeState(Princesa.PrincesaStates.Jump);
            _princesa.Velocity.Y = 8;
            _cameraDummy = new Object2D();
            _slowArea = Sandbox.Self.GetObjectByName<CustomMarker>("SlowDown");
            // First() throws if either named door is missing, so the level must contain both names
            // exactly as spelled here.
            var portas = Sandbox.Self.GetObjects<AlienDoor>();
            _portaFeiticeiro = portas.Where(p => p.name == "PortaDoFeiticeiro").First();
            _portaPrincesa = portas.Where(p => p.name == "PortaDaPincesa").First();
            Sandbox.Self.camera.tweenFactor = 0.15f;
            hero.ChangeState("caindo_de_alto");
            _feiticeiro.ChangeState("idle", true);

            #region Triggers

            // From 0 to 8000 the sorcerer falls with the hero until its collision center enters
            // the SlowDown area. After that each call keeps 91% of its velocity, so 8 becomes
            // 7.28, then about 6.62, easing it to a stop.
            AddEvent(() =>
            {
                if (_slowArea.area.Contains(_feiticeiro.collisionBounds.Center) == false)
                {
                    _feiticeiro.Velocity = hero.Velocity;
                }
                else
                {
                    _feiticeiro.Velocity = Vector2.Lerp(_feiticeiro.Velocity, Vector2.Zero, 0.09f);
                }

            }, 0, 8000);

            // At 3500 the camera starts following the dummy, and the ranged event below keeps
            // moving the dummy until the end.
            AddEvent(() =>
            {
                Sandbox.Self.cameraManager.linkedObject = _cameraDummy;
                PositionCameraDummy();
            }, 3500);

            AddEvent(() =>
            {
                PositionCameraDummy();
            }, 3500, FimDaCutscene);
            // Until 23415 the target mirrors the current position; from then on PositionFeiticeiro
            // eases toward whatever later events set.
            AddEvent(() =>
            {
                _desiredFeiticeiroPosition = _feiticeiro.Position;
            }, 0, 23415);
            AddEvent(() =>
            {
                PositionFeiticeiro();
            }, 23415, FimDaCutscene);
            // The hero walks right for 1800. On the same beat the princess turns left, walks left
            // from +200 to +1400 and turns right at +1450, and the hero's sprite flips at +1900.
            // Actions run by their time, not by their registration order.
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, PrincesaEHeroiSePosicionam, PrincesaEHeroiSePosicionam + 1800));
            AddEvent(() =>
            {
                _princesa.TurnLeft();
            }, PrincesaEHeroiSePosicionam);
            AddEvent(() =>
            {
                _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL;
            }, PrincesaEHeroiSePosicionam);
            AddEvent(MovePrincessToLeft, PrincesaEHeroiSePosicionam + 200);
            AddEvent(StopPrincess, PrincesaEHeroiSePosicionam + 1400);

            AddEvent(() =>
            {

                hero.animation.flip = SpriteEffects.FlipHorizontally;
            }, PrincesaEHeroiSePosicionam + 1900);

            AddEvent(() =>
            {
                _princesa.TurnRight();
            }, PrincesaEHeroiSePosicionam + 1450);
            AddEvent(() =>
            {
                _princesa.TurnLeft();
            }, PrincesaConfusaEscuro);
            AddEvent(() =>
            {
                _princesa.TurnRight();
            }, PrincesaConfusaEscuro + 700);
            AddEvent(() =>
            {
                _feiticeiro.SetHorizontalFlip(SpriteEffects.None);
            }, FericireiroEscuroViraEsquerda);
            AddEvent(() =>
            {
                _feiticeiro.SetHorizontalFlip(SpriteEffects.FlipHorizontally);
            }, FeiticeiroEscuroViraDireita);
            AddEvent(() =>
            {
                // Plays the secret-passage animation and adds a lighting change with an empty
                // rectangle as its area; OverrideTrigger is called before AddObject.
                _feiticeiro.ChangeState("cutsceneOpenSecretPassage", true);
                var lighting = new ChangeLighting("128, 128, 128", Rectangle.Empty);
                lighting.OverrideTrigger();
                Sandbox.Self.AddObject(lighting);
            }, FeiticeiroAcendeALuz);
            AddEvent(() =>
            {
                _princesa.TurnRight();
            }, PrincesaAndaTresPortas);
            AddEvent(() =>
            {
                _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL;
            }, PrincesaAndaTresPortas);
            AddEvent(MovePrincessToRight, PrincesaAndaTresPortas);
            AddEvent(StopPrincess, PrincesaAndaTresPortas + 1300);
            AddEvent(() =>
            {
                _feiticeiro.SetHorizontalFlip(SpriteEffects.None);
            }, FeiticeiroSeViraPortas);
            AddEvent(() =>
            {
            }, FimDaCutscene);
            // Queues a LEFT command on the hero for 300.
            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, HeroiNaoConfia, HeroiNaoConfia + 300));
            AddEvent(() =>
            {
                // Target is taken once from the position at this moment, 30 further on Y; at
                // factor 0.01 the sorcerer closes 1% of that gap per call.
                _desiredFeiticeiroPosition = _feiticeiro.Position + new Vector2(0, 30);
            }, FeiticeiroArrependido);

            AddEvent(() =>
            {
                _feiticeiro.SetHorizontalFlip(SpriteEffects.FlipHorizontally);
            }, FeiticeiroArrependido + 2000);
            AddEvent(() =>
            {
                // Sorcerer X is re-read every call, so the hero chases a moving point 20 to its
                // right. Once within 40 the hero stops and enters the rage state, and each later
                // call in range applies it again.
                PositionHero(_feiticeiro.Position.X + 20, 40, true);
            }, HeroiAmeacaFeiticeiro, HeroiAmeacaFeiticeiro + 3000);
            AddEvent(() =>
            {
                _feiticeiro.SetHorizontalFlip(SpriteEffects.None);
            }, HeroiAmeacaFeiticeiro + 700);
            // Together with the (-30, -15) target set at +800, the 0.05 factor makes the sorcerer
            // move off five times faster than its earlier drift.
            AddEvent(() =>
            {
                _feiticeiroPositionLerpFactor = 0.05f;
            }, HeroiAmeacaFeiticeiro + 700);
            AddEvent(() =>
            {
                _desiredFeiticeiroPosition = _feiticeiro.Position + new Vector2(-30, -15);
            }, HeroiAmeacaFeiticeiro + 800);
            AddEvent(() =>
            {
                // Negative Y velocity gives the princess a small upward push before her 150-long
                // walk right.
                _princesa.Velocity.Y = -2;
            }, PrincesaAcalmaOsAnimos);
            AddEvent(MovePrincessToRight, PrincesaAcalmaOsAnimos + 300);
            AddEvent(StopPrincess, PrincesaAcalmaOsAnimos + 450);

            AddEvent(() =>
            {
                _princesa.TurnLeft();
            }, PrincesaEntraNaPorta);
            AddEvent(MovePrincessToLeft, PrincesaEntraNaPorta);
            // Each call in this 1000 window checks whether the walking-left princess has reached 3
            // right of the door's center. When she has, she stops, faces right and the door's
            // switch is set.
            AddEvent(() =>
            {
                if (_princesa.Position.X < _portaPrincesa.collisionBounds.Center.X + 3)
                {
                    StopPrincess();
                    _princesa.TurnRight();
                    _portaPrincesa.TargetSwitch.value = true;
                }

            }, PrincesaEntraNaPorta, PrincesaEntraNaPorta + 1000);
            AddEvent(() =>
            {
                _princesa.ChangeState(Princesa.PrincesaStates.EnterDoor);
            }, PrincesaEntraNaPorta + 1900);
            // Once the princess is no longer visible after EnterDoor, the door switch is cleared;
            // the check repeats every call until the end.
            AddEvent(() =>
            {
                if (!_princesa.visible)
                    _portaPrincesa.TargetSwitch.value = false;

            }, PrincesaEntraNaPorta + 1900, FimDaCutscene);
            AddEvent(() =>
            {
                hero.ChangeState("idle");
            }, PrincesaEntraNaPorta + 1500);
            AddEvent(() =>
            {
                // Walks the hero to x 662, from 500 before the sorcerer's door beat until 1000
                // after it.
                PositionHero(662, 10, false);
            }, FeiticeiroEntraNaPorta - 500, FeiticeiroEntraNaPorta + 1000);
            AddEvent(() =>
            {
                // Sets a faster factor and a target 5 below the sorcerer door's center. The door
                // switch is set at +1200, the teleport animation starts at +1600 and the switch is
                // cleared at +2600.
                _feiticeiroPositionLerpFactor = 0.03f;
                _desiredFeiticeiroPosition = _portaFeiticeiro.collisionBounds.Center.ToVector2() + new Vector2(0, 5);

            }, FeiticeiroEntraNaPorta);
            AddEvent(() =>
            {
                _feiticeiro.SetHorizontalFlip(SpriteEffects.FlipHorizontally);
                _portaFeiticeiro.TargetSwitch.value = true;
                hero.animation.flip = SpriteEffects.None;
            }, FeiticeiroEntraNaPorta + 1200);
            AddEvent(() =>
            {
                _feiticeiro.ChangeState("teleporte_sumindo", true);
            }, FeiticeiroEntraNaPorta + 1600);
            AddEvent(() =>
            {
                _portaFeiticeiro.TargetSwitch.value = false;
            }, FeiticeiroEntraNaPorta + 2600);

            #endregion
        }
        /// <summary>
        /// Meant to be called on every step of a ranged event. If the hero is farther than
        /// minDistanceToDestination on X, it queues a LEFT or RIGHT command toward finalPositionX;
        /// otherwise, with setRaiva, it zeroes velocity and enters the rage state. Example: hero at
        /// 600 with target 662 gives a distance of 62, which is over 10, so RIGHT is queued. At
        /// exactly 10 away the hero counts as arrived.
        /// </summary>
        public void PositionHero(float finalPositionX, int minDistanceToDestination = 10, bool setRaiva = false)
        {
            float distance = MathHelper.Distance(hero.Position.X, finalPositionX);
            if (distance > minDistanceToDestination)
            {
                var moveCommand = hero.Position.X > finalPositionX ? KeyAction.Command.LEFT : KeyAction.Command.RIGHT;
                commandList.Add(new CutsceneCommand(moveCommand, 0));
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
        /// Camera target weights the sorcerer by half and the hero and princess by a quarter each.
        /// Hero x 0 and princess x 100 give 50, and with the sorcerer at 200 the result is 125.
        /// </summary>
        private void PositionCameraDummy()
        {

            var lerpHeroPrincess = Vector2.Lerp(hero.Position, _princesa.Position, 0.5f);
            _cameraDummy.Position = Vector2.Lerp(lerpHeroPrincess, _feiticeiro.Position, 0.5f);
        }

        /// <summary>
        /// Moves the sorcerer a fixed fraction of the remaining gap, so the step shrinks each call
        /// and it approaches the target without overshoot.
        /// </summary>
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
        private void StopPrincess()
        {
            _princesa.VirtualHorizontalAnalogicStickX = 0;
        }


        /// <summary>
        /// Restores gravity and a hero-following camera in the forward horizontal state, restores
        /// the saved tween factor, and sets the heroiNaPorta switch in the local SwitchManager.
        /// </summary>
        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            hero.ChangeState("idle", true);
            Sandbox.Self.cameraManager.horizontalState = CameraManager.HorizontalState.FORWARD;
            Sandbox.Self.cameraManager.overrideHorizontalState = null;
            Sandbox.Self.cameraManager.linkedObject = hero;
            hero.ChangeState("Idle");
            Sandbox.Self.camera.tweenFactor = _storedTweenFactor;
            SwitchManager.local.SetSwitch("heroiNaPorta", true);
        }
    }
}
