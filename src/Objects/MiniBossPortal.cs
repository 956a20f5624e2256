/*
 * A portal into a world's miniboss stage that opens once enough music notes are collected. The
 * constructor counts notes in the stage save, uses the CanEnterPortal switch to show whether the
 * portal is closed, and consumes the global minibossKilled flag. Initialize then places a
 * MinibossStone above the portal, lit to show whether it is open. Entering runs a 260-frame
 * countdown that sends the hero to stage 6 of the current world. A portal built right after a
 * miniboss kill cannot be entered and fades out instead.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Scenes;
using MelneTia.Objects.GameObjects;

namespace MelneTia.Objects
{
    internal class MiniBossPortal : AnimatedObject
    {
        /// <summary>
        /// Static, so it is shared by every portal but kept apart from the door classes' flags.
        /// </summary>
        static bool _transitioning = false;
        bool _localTransitioning = false;
        int _transitionCounter = 0;

        Rectangle _bounds;
        float _sAlpha = 0f;

        private Vector2 originalPosition;

        private Texture2D _coverTexture;
        private Switch _canEnterSwitch;


        /// <summary>
        /// Read from the global minibossKilled switch, which is reset to false at once, so only the
        /// portal built just after a kill sees it.
        /// </summary>
        private bool _justKilledMiniboss;
        private MinibossStone _minibossStone;
        private bool _canEnter;
        private int _index;

        public MiniBossPortal(Rectangle area, bool goinIn, int index) : 
            base(
                Loader.LoadTexture("Enemies/DLC_MINIBOSS/minibossDoor", Loader.ContentGroup.LEVEL)
            )
        {
            lowPriority = true;

            _bounds = area;
            _index = index;
            // The cover texture is picked by the current world number.
            _coverTexture = Loader.LoadTexture("Enemies/DLC_MINIBOSS/Portal_fase"+Sandbox.Self.currentWorld, Loader.ContentGroup.LEVEL);

            Switch kill = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("minibossKilled");
            _justKilledMiniboss = kill.value;
            kill.value = false;

            animation.AddAnimationC("idle", 80, 122, 91, 4, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            animation.SetAnimation("idle", false);
            // Starts above full opacity, so a post-kill fade at 0.01 per frame takes 200 frames to
            // reach 0.
            animation.alpha = 2;

            collidesWithSolid = false;

            spriteLayer = 2;
            _bounds.Inflate(-10, 0);

            // Needs ten matching music-note switches per index step: index 2 needs 20 notes, and
            // index 0 opens with none.
            _canEnter = SwitchesValuesHelper.CountMusicNotes("F([0-9][0-9]?)A[1-3]MN[0-2]", Save.StageSave) >= _index * 10;

            _canEnterSwitch = SwitchManager.local.GetSwitch("CanEnterPortal");
            // The switch holds the inverse, so it is on while the portal is closed.
            _canEnterSwitch.value = !_canEnter;
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = _bounds;
        }

        public override void Initialize()
        {
            base.Initialize();
            originalPosition = Position;

            // The stone sits 50 pixels above the portal, centred on the trimmed trigger.
            Vector2 stonePos = new Vector2(_bounds.Center.X,Position.Y - 50);
            _minibossStone = new MinibossStone(_index, _canEnter, stonePos);
            Sandbox.Self.AddObject(_minibossStone);
        }

        public override void OnCollide(Object2D otherObject)
        {
            // A portal built right after a kill never starts a transition.
            if (_justKilledMiniboss)
            {
                return;
            }

            if (_canEnter && otherObject is Hero && Controller.KeyPressed(KeyAction.Command.UP) && Sandbox.Self.hero.heroOnGroundInThePast.Contains(true))
            {

                if ((otherObject as Hero).currentState.name == "idle_locked")
                {
                    return;
                }
                if ((otherObject as Hero).currentHP <= 0)
                {
                    return;
                }
                if (!_transitioning )
                {
                    _transitioning = true;
                    _localTransitioning = true;
                    _transitionCounter = 260;

                    // The stage timer is marked invalid here rather than stopped.
                    MelneTia.src.Engine.StageTimeCounter.SetInvalid();

                    SwitchManager.local.SetSwitch("HeroOnDoor" + name, true);
                    SwitchManager.local.SetSwitch("ChangeStageTrigger", true);

                    Sandbox.Self.hero.Velocity = Vector2.Zero;
                    Sandbox.Self.hero.ChangeState("walkingIn", false);
                    Sandbox.Self.hero.Position = Sandbox.Self.hero.previousPosition;
                    Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            // A closed portal skips animation and any transition, but it is still drawn.
            if (!_canEnter)
            {
                return;
            }

            animation.Update();

            if (_justKilledMiniboss)
            {
                animation.alpha = animation.alpha.StepTowards(0, 0.01f);
            }

            if (_transitioning && _localTransitioning)
            {
                _transitionCounter--;
                if (_transitionCounter <= 0)
                {
                    _transitioning = false;
                    _localTransitioning = false;
                    Sandbox.Self.hero.UnlockHero();
                    Sandbox.Self.cameraManager.overrideHorizontalState = null;
                    Sandbox.Self.cameraManager.gleyOffset = 0;
                    return;
                }
                else if (_transitionCounter <= 60)
                {
                    _sAlpha -= 0.0166666675f;
                    // Here the hero's alpha keeps falling through the last 60 frames.
                    Sandbox.Self.hero.animation.alpha -= 0.0222222228f;
                    return;
                }
                else if (_transitionCounter == 179)
                {
                    // Sends the hero to stage 6 of the world it is in, from checkpoint 0.
                    Sandbox.Self.nextStage = 6;
                    Sandbox.Self.nextWorld = Sandbox.Self.currentWorld;
                    Sandbox.Self.checkPoint = 0;

                    Sandbox.Self.scoreboard.CalculateFinalScore();
                    return;
                }
            }
        }

        /// <summary>
        /// Re-evaluates entry from the current note count and relights the stone. It relies on
        /// Initialize having created the stone, and does nothing after a kill.
        /// </summary>
        internal void RecountNotes()
        {
            if (_justKilledMiniboss)
            {
                return;
            }

            _canEnter = SwitchesValuesHelper.CountMusicNotes("F([0-9][0-9]?)A[1-3]MN[0-2]", Save.StageSave) >= _index * 10;
            _canEnterSwitch = SwitchManager.local.GetSwitch("CanEnterPortal");
            _canEnterSwitch.value = !_canEnter;
            _minibossStone.SetLit(_canEnter);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.DrawCentered(
                spriteBatch, 
                Position +
                new Vector2(32,2));

            // The cover's origin is its bottom centre, so its bottom edge lands 63 pixels below
            // Position and 32 to the right.
            spriteBatch.Draw(
                _coverTexture, 
                Position + new Vector2(32, 63), 
                null, 
                Color.White, 
                0, 
                new Vector2(_coverTexture.Width / 2, _coverTexture.Height), 
                Vector2.One, 
                SpriteEffects.None, 
                0);
        }
    }
}
