/*
 * Plays the scene after the gorilla fight. It locks the camera on a dummy above the arena centre,
 * ends the gorilla's music and clears its switch, and walks the hero to the centre. It then has
 * the gorilla spawn the sorcerer, hurries the missiles, brings in the princess and unpauses the
 * music. _sorcererBoss and _missileRing are assigned by events and read by later ones, so those
 * events must keep their order. On end, it triggers "CutScene102PostGorila".
 */
using MelneTia.Objects;
using FMOD;
using Microsoft.Xna.Framework;
using System.Linq;

namespace MelneTia.Engine.Core
{
    class CutScene102GorilaDeath : Cutscene
    {
        SorcererBoss _sorcererBoss;
        GorillaBoss _gorilaBoss;
        MagicMissileRing _missileRing;
        Object2D _cameraDummy;
        MelneTia.Objects.NPCs.Princesa _princesa;
        CustomMarker _princesaSpawn;
        Rectangle _arena;

        /// <summary>
        /// Times in milliseconds of cutscene time; they are not declared in timeline order (4550
        /// and 5600 fall between 3800 and 6000).
        /// </summary>
        int WizAparece = 3000;
        int WizUsaBola = 3800;
        int PrincesaEntraEmCena = 6000;
        int HeroAssustadoComWiz = 4550;
        int HeroOlhaOsDoisLadosEFicaPuto = 5600;

        public CutScene102GorilaDeath(Rectangle area, string name) : base(area, name)
        {
            // First() throws if the level has no GorillaBoss; the "Arena" marker lookup below
            // behaves the same way.
            _gorilaBoss = Scenes.Sandbox.Self.GetObjects<GorillaBoss>().First();
            _gorilaBoss.ignoreCollisionWith.Add(typeof(Hero));
            _princesa = Scenes.Sandbox.Self.GetObjectByName<MelneTia.Objects.NPCs.Princesa>("PrincesaArena");
            _princesaSpawn = Scenes.Sandbox.Self.GetObjectByName<CustomMarker>("PrincesaSpawn");

            _gorilaBoss.DisableHJumpToPosition = true;

            var markers = Scenes.Sandbox.Self.GetObjects<CustomMarker>();
            _arena = markers.Where(cm => cm.name == "Arena").First().area;
            
            _cameraDummy = new Object2D();
            _cameraDummy.Position = _arena.Center.ToVector2();
            // Puts the dummy 40 units below the arena centre, since Y grows downward in XNA screen
            // space.
            _cameraDummy.Position.Y += 40f;
            Scenes.Sandbox.Self.AddObject(_cameraDummy);
            Scenes.Sandbox.Self.cameraManager.linkedObject = _cameraDummy;
            Scenes.Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;

            hero.animation.flip = Microsoft.Xna.Framework.Graphics.SpriteEffects.None;
            _gorilaBoss.EndMusic();
            SwitchManager.local.SetSwitch("10e2gorila", false);
            
            // PositionHero runs from 1000 to 4500 ms; at 1000 ms the event below also sets the
            // hero's state and stops his horizontal speed.
            AddEvent(PositionHero, 1000, 4500);
            AddEvent(() => { hero.ChangeState("assustado2", false); hero.animation.flip = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally; }, HeroAssustadoComWiz);
            AddEvent(() => { hero.animation.flip = Microsoft.Xna.Framework.Graphics.SpriteEffects.None; }, HeroOlhaOsDoisLadosEFicaPuto);
            AddEvent(() => { hero.animation.flip = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally; hero.ChangeState("cutscene-raiva", false); }, HeroOlhaOsDoisLadosEFicaPuto + 2200);

            AddEvent(
            () =>
            {
                // _sorcererBoss is first assigned here, at 3000 ms, and is used at 3800 ms. The
                // camera moves to the midpoint of sorcerer and gorilla, raised 40 units.
                _sorcererBoss = _gorilaBoss.AddScorcerer();
                _sorcererBoss.ignoreCollisionWith.Add(typeof(Hero));
                _cameraDummy.Position = Vector2.Lerp(_sorcererBoss.Position, _gorilaBoss.Position, 0.5f);
                _cameraDummy.Position.Y -= 40f;
            },
            WizAparece
            );

            AddEvent(() => { hero.ChangeState("assustado2", false); hero.Velocity.X = 0; }, 1000);
            AddEvent(() => { _sorcererBoss.ChangeState("missel_magico", true); }, WizUsaBola);

            AddEvent(
                () =>
                {
                    _princesa.SpeedMode = MelneTia.Objects.NPCs.Princesa.PrincesaSpeeds.NORMAL;
                    _princesa.TurnRight();
                    _princesa.Position = _princesaSpawn.area.Center.ToVector2();
                },
                PrincesaEntraEmCena
                );

            AddEvent(MovePrincessToRight, PrincesaEntraEmCena);
            AddEvent(StopPrincess, PrincesaEntraEmCena + 2000);

            AddEvent(
            () =>
            {
                // Fetched at 4300 ms, after the missile state starts at 3800 ms; First() throws if
                // no ring exists yet.
                _missileRing = Scenes.Sandbox.Self.GetObjects<MagicMissileRing>().First();
            },
            WizUsaBola + 500
            );

            AddEvent(() =>
            {
                // Between 5800 and 7100 ms, each call sets every missile's stateCounter to 70 and
                // clears its delay.
                for (int i = 0; i < _missileRing.missiles.Length; i++)
                {
                    MagicMissile missile = _missileRing.missiles[i];
                    missile.stateCounter = 70;
                    missile.delay = 0;
                }
            },
            WizUsaBola + 2000, WizUsaBola + 3300
            );

            AddEvent( () =>
            {
                // Restarts the base music channel at 14400 ms, after EndMusic stopped the gorilla
                // music in the constructor.
                Music.MusicManager.Self.SetupMusicChannel();
                Music.MusicManager.Self.musicBaseChannel.setPaused(false);
            },
            14400
            );
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public void RespositionCamera()
        {
            // Example: sorcerer at x 1000 moves to 1090, the hero goes to 1265, the princess to
            // 915, and the camera X to their midpoint, 1090.
            _sorcererBoss.Position.X += 90;
            hero.Position.X = _sorcererBoss.Position.X + 175;
            _princesa.Position.X = _sorcererBoss.Position.X - 175;
            GorillaBoss.ShakeScreen(200, 1f, 5);
            MelneTia.Core.Controller.VibrateController(5f);
            _cameraDummy.Position.X = MathHelper.Lerp(hero.Position.X, _princesa.Position.X, 0.5f);
        }

        void MovePrincessToLeft()
        {
            _princesa.VirtualHorizontalAnalogicStickX = -1f;
        }

        void MovePrincessToRight()
        {
            _princesa.VirtualHorizontalAnalogicStickX = 1f;
        }

        void StopPrincess()
        {
            _princesa.VirtualHorizontalAnalogicStickX = 0f;
        }

        /// <summary>
        /// Countdown between dashes in PositionHero; the first is 15 calls away, and later ones are
        /// 20 after a reset.
        /// </summary>
        int _dashTimer = 15;

        public void PositionHero()
        {
            // Each call adds one immediate LEFT or RIGHT command toward the arena centre while the
            // hero is more than 10 units away. Beyond 120 units it also dashes when the countdown
            // runs out. Within 10 units it stops him, unflips him and adds DEFEND.
            int XTarget = _arena.Center.X;
            float distance = MathHelper.Distance(hero.Position.X, XTarget);

            if (distance > 10f)
            {
                MelneTia.Core.KeyAction.Command direction = hero.Position.X > XTarget ? MelneTia.Core.KeyAction.Command.LEFT : MelneTia.Core.KeyAction.Command.RIGHT;
                commandList.Add(new CutsceneCommand(direction, 0));

                if (distance > 120)
                {
                    // The post-decrement compares the old value: starting at 15, the 16th far call
                    // sees 0 and dashes, then 21 more calls pass before the next dash.
                    if (_dashTimer-- <= 0)
                    {
                        _dashTimer = 20;
                        commandList.Add(new CutsceneCommand(MelneTia.Core.KeyAction.Command.DASH, 0));
                    }
                }
            }
            else
            {
                hero.Velocity = Vector2.Zero;
                hero.animation.flip = Microsoft.Xna.Framework.Graphics.SpriteEffects.None;
                commandList.Add(new CutsceneCommand(MelneTia.Core.KeyAction.Command.DEFEND, 0));
            }
        }

        public void PositionHero(float finalPositionX, int minDistanceToDestination = 10, bool setRaiva = false)
        {            
            // Same walk toward a chosen X with a configurable stop distance. On arrival it sets
            // the anger pose only when setRaiva is true, stopping him first.
            float distance = MathHelper.Distance(hero.Position.X, finalPositionX);

            ///SE O HEROI ESTIVER MAIS LONGE QUE A DISTANCIA MINIMA NO EIXO X, INICIA MOVIMENTO LATERAL NA DIREÇÃO DA POSIÇÃO FINAL ATÉ ELE CHEGAR NELA
            if (distance > minDistanceToDestination)
            {
                MelneTia.Core.KeyAction.Command direction = hero.Position.X > finalPositionX ? MelneTia.Core.KeyAction.Command.LEFT : MelneTia.Core.KeyAction.Command.RIGHT;
                commandList.Add(new CutsceneCommand(direction, 0));
            }
            ///CASO CONTRARIO SE ELE SETOU PARA ATIVAR A POSE DE RAIVA, ZERA A VELOCIDADE(PARA ELE N FICAR UM POKAS) E MUDA O ESTADO DELE
            else
            {
                if (setRaiva)
                {
                    hero.Velocity = Vector2.Zero;
                    hero.ChangeState("cutscene-raiva", false);
                }
            }
        }

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            CutSceneManager.TriggerCutscene("CutScene102PostGorila", Rectangle.Empty);
        }
    }
}
