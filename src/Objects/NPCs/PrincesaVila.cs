/*
 * Village princess who opens the act summary for world 10 when the hero is near her and presses
 * select, but only once world 8 is beaten. She locks the hero while a PrincesaFaseSumario is open
 * and unlocks him once it sets kill. Initialize must run before Update, because it supplies _hero
 * and the static bounds that the summary's cutscene uses.
 */
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Objects.Events;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.NPCs
{
    /// <summary>
    /// Princesa que aparece na vila na lenda das idades.
    /// </summary>
    internal class PrincesaVila : Princesa
    {
        private Hero _hero;
        public static Rectangle CutsceneCheckBounds;
        private PrincesaFaseSumario _sumario;
        private bool _enabled;

        /// <summary>
        /// Instancia a princesa na vila.
        /// </summary>
        /// <param name="checkpointRelation">Posição no vetor de checkpoints da prox. cena.</param>
        public PrincesaVila(int checkpointRelation) :
            base(checkpointRelation)
        {
            // Read only once here. When world 8 is not beaten she stays hidden and cannot open the
            // summary.
            _enabled = Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("world8Beaten");
            visible = _enabled;

            _animation.SetAnimation("IdleFront");
        }

        public override void Initialize()
        {
            // Stored statically so PrincesaFaseSumario can pass it to the cutscene when the video
            // icon is chosen.
            CutsceneCheckBounds = Sandbox.Self.GetObjectByName<CutsceneCheck>("CutsceneCheckLendaAlem").area;
            _hero = Sandbox.Self.hero;
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            UpdatePrincessRotation();

            if (_sumario == null)
            {
                if (_enabled && HeroCanInteract() && Controller.IsSelectPressed())
                {
                    _hero.LockHero();
                    // Opens three acts of world 10 above and left of her; the summary adds the
                    // boss as a fourth slot.
                    _sumario = new PrincesaFaseSumario(3, 10, Position + new Vector2(-15, -75));
                    Sandbox.Self.AddObject(_sumario);
                }
            }
            else if (_sumario.kill)
            {
                // A stage chosen in the summary sets no kill, so this unlock follows only back or
                // choosing the video icon.
                _hero.UnlockHero();
                _sumario = null;
            }

            base.Update(gameTime);
        }

        private bool HeroCanInteract()
        {
            var inRange = MathHelper.Distance(_hero.Position.X, Position.X) < 120;
            // Compares flips rather than facing. Her flip was just set by UpdatePrincessRotation
            // from the side the hero is on.
            var oppositeDirections = _hero.animation.flip != _animation.flip;

            // Also needs at least one true entry in heroOnGroundInThePast.
            return oppositeDirections && inRange && Sandbox.Self.hero.heroOnGroundInThePast.Contains(true);
        }

        private void UpdatePrincessRotation()
        {
            if (_hero.Position.X > Position.X)
            {
                _animation.flip = SpriteEffects.None;
                return;
            }

            _animation.flip = SpriteEffects.FlipHorizontally;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!visible)
            {
                return;
            }

            base.Draw(spriteBatch);
        }
    }
}
