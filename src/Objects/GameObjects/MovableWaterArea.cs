/*
 * Implements a body of water whose surface moves between two heights, either on a timer or on
 * demand. Each Update counts time while the water is still, flips the target state when the wait
 * ends and steps Area.Y toward the target. It also forces a swimming hero back to idle once out of
 * the water or when the water is low, and keeps a splash area one pixel above the surface. Drawing
 * goes through a sprite batch saved in Draw, which the registered water effect can reuse through
 * DrawWater.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Objects.Particles;
using MelneTia.Scenes;

namespace MelneTia.Objects.GameObjects
{
    public class MovableWaterArea : WaterArea
    {
        /// <summary>
        /// Updates of waiting before the surface changes state while raised; when lowered the wait
        /// is 1.5 times longer, 705 updates.
        /// </summary>
        private const int TimeToMoveWater = 470;
        private const float AscendTimeMultiplier = 1.5f;

        public bool Automatic;

        bool _movingToDestination;
        bool _elevatedState;
        /// <summary>
        /// _elevatedY and _descentY are the Area.Y values for the raised and lowered states.
        /// </summary>
        int _elevatedY;
        int _descentY;
        int _moveWaterCounter;
        Hero _hero;
        Texture2D _waterTexture;
        Texture2D _waterTopTexture;
        MovableWaterEffect _waterEffect;
        SpriteBatch _drawWaterSpriteBatch;
        public bool HaltWater;
        SplashArea _splashArea;

        public bool AboutToAscend { get; private set; }

        public MovableWaterArea(Rectangle area, int elevatedY, int descentY) : base(area)
        {
            isSolid = false;
            isGround = false;
            isHookable = false;
            collidesWithSolid = false;
            _elevatedState = false;
            Automatic = true;
            spriteLayer = 3;

            _elevatedY = elevatedY;
            _descentY = descentY;

            _waterTexture = Loader.LoadTexture("Enemies/DLC_MINIBOSS/baiacus/water", Loader.ContentGroup.LEVEL);
            _waterTopTexture = Loader.LoadTexture("Enemies/DLC_MINIBOSS/baiacus/waterTop", Loader.ContentGroup.LEVEL);
            
            _waterEffect = new MovableWaterEffect();
            _waterEffect.DrawWater = DrawWater;
            
            ShaderManager.preScalingShaders.Add(_waterEffect);

            _splashArea = new SplashArea(area, false);
            Sandbox.Self.AddObject(_splashArea);

            _hero = Sandbox.Self.hero;

            // Seeds 100 bubble particles at random points inside the starting area on particle
            // layer 2.
            for (int i = 0; i < 100; i++)
            {
                var wb = new WaterBubbles(this, 3);
                wb.position = RNG.NextVector2(Area);
                Sandbox.Self.particleLayers[2].AddSimpleParticle(wb);
            }

            spriteLayer = 4;

            // The timer starts at 300, so the first rise comes after about 400 updates instead of
            // 705.
            _moveWaterCounter = 300;
        }

        public override void Initialize()
        {
            _hero = Sandbox.Self.hero;
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!HaltWater)
                UpdateAutomaticWaterChange();

            MoveWaterToState();
            VerifyHeroOutOfWater();
            UpdateSplashAreaPosition();

            if (HeroGame.DebugMode && !Automatic)
            {
                if (Controller.KeyPressed(Keys.NumPad0))
                {
                    SetElevatedState(!_elevatedState);
                }
            }
        }

        public override void PostUpdate()
        {
            base.PostUpdate();
        }

        private void UpdateAutomaticWaterChange()
        {
            // No waiting is counted while the surface is still travelling, so each wait begins
            // once the water has settled.
            if (!Automatic || _movingToDestination)
                return;

            float targetWaitTime = TimeToMoveWater * (_elevatedState ? 1 : AscendTimeMultiplier);
            // The comparison uses the value before the increment: when lowered, the state flips on
            // the update where the counter was 706.
            if (_moveWaterCounter++ > targetWaitTime)
            {
                _moveWaterCounter = 0;
                SetElevatedState(!_elevatedState);
            }

            // In the lowered state the warning covers counts within 60 of 705, so AboutToAscend is
            // set and the camera shakes during roughly the last 60 updates before the rise.
            if (!_elevatedState && MathHelper.Distance(_moveWaterCounter, targetWaitTime) < 60)
            {
                AboutToAscend = true;
                Sandbox.Self.cameraManager.ShakeCamera(1, 1, false, false);
            }
            else
            {
                AboutToAscend = false;
            }
        }

        private void MoveWaterToState()
        {
            Area.Y = Area.Y.StepTowards(_elevatedState ? _elevatedY : _descentY, 4);

            // The move counts as finished within 5 pixels of the target, even though Area.Y keeps
            // stepping toward it.
            _movingToDestination = MathHelper.Distance(Area.Y, _elevatedState ? _elevatedY : _descentY) > 5;
        }

        private void VerifyHeroOutOfWater()
        {
            bool heroColliding = _hero.collisionBounds.Intersects(collisionBounds);
            // Water within 10 pixels of its lowered height is treated as too shallow to swim in.
            bool inDescendedState = MathHelper.Distance(Area.Y, _descentY) < 10;
            bool inSwimState = _hero.currentState.name.Contains("swimming");

            if ((!heroColliding || inDescendedState) && inSwimState)
            {
                _hero.OnWater = false;
                _hero.ChangeState("idle", false);
            }
        }

        private void UpdateSplashAreaPosition()
        {
            var newArea = Area;
            newArea.Y -= 1;
            _splashArea.Area = newArea;
        }

        public void SetElevatedState(bool state)
        {
            _elevatedState = state;
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = Area;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            _drawWaterSpriteBatch = spriteBatch;
            DrawWater();
        }

        public void DrawWater()
        {
            // DrawWater does nothing until Draw has stored a sprite batch.
            if (_drawWaterSpriteBatch == null)
                return;
            _drawWaterSpriteBatch.Draw(_waterTexture, Area, Color.White);
            Rectangle newArea = Area;
            newArea.Height = 3;
            _drawWaterSpriteBatch.Draw(_waterTopTexture, newArea, Color.White);
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Only objects whose bounds centre lies inside the water are marked as in water; the
            // hero also rechecks its own water state.
            if (otherObject is DynamicObject && collisionBounds.Contains(otherObject.collisionBounds.Center))
            {
                DynamicObject dynamicObject = otherObject as DynamicObject;
                dynamicObject.OnWater = true;
                if (otherObject is Hero)
                {
                    (otherObject as Hero).VerifyOnWater();
                }
            }
        }
    }
}
