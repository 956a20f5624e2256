/*
 * A falling blocker placed at the centre of its area, which stays inert until Enable is called.
 * Enable lifts only the drawn sprite 150 pixels above its resting Position and starts a
 * gravity-driven drop. When the drop reaches rest, the blocker shakes the camera, runs the
 * supplied callback once, recomputes its collision bounds and spawns impact smoke at the bottom
 * centre.
 */
using System;
using Microsoft.Xna.Framework;
using MelneTia.Core;
using MelneTia.Scenes;


namespace MelneTia.Objects.GameObjects
{
    public class AlienBlockage : Object2D
    {
        private bool _enabled;

        public bool Falling;
        public Vector2 FallVelocity;
        private Vector2 _initalPosition;
        private Rectangle _initialArea;

        private Action _onFallAction;

        public AlienBlockage(Rectangle area, Vector2 position) : base(Loader.LoadTexture("Levels/10/Objects/artifact",Loader.ContentGroup.LEVEL))
        {
            spriteLayer -= 1;
            Falling = true;
            _initialArea = area;
            _initalPosition = position;
            // Position is the area origin plus half its width and height. Initialize and Enable
            // repeat this so the blocker returns to the same spot.
            Position = _initalPosition + new Vector2(_initialArea.Width / 2, _initialArea.Height / 2);
        }

        public override void Initialize()
        {
            Position = _initalPosition + new Vector2(_initialArea.Width / 2, _initialArea.Height / 2);
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // Falling is already true from the constructor, but nothing moves until Enable sets
            // _enabled.
            if (!_enabled)
                return;

            UpdateFalling();
        }

        private void UpdateFalling()
        {
            if (!Falling)
                return;
            // Each update adds 0.6 of the scene gravity to the fall speed.
            FallVelocity += Physics.gravity * 0.6f;

            // Only drawOffset moves, so Position stays at the resting place for the whole drop.
            drawOffset += FallVelocity;

            // The offset starts at -150 and rises toward zero. Reaching or passing zero ends the
            // fall and snaps the sprite to its resting place.
            if(drawOffset.Y >= 0f)
            {
                Falling = false;
                drawOffset = Vector2.Zero;
                Sandbox.Self.cameraManager.ShakeCamera(15, 2f, true, false);
                if(_onFallAction != null)
                {
                    _onFallAction();
                }
                // The bounds are recomputed before the smoke reads their centre, bottom and width.
                this.CalculateCollisionBounds();
                ImpactSmoke dust = new ImpactSmoke(new Vector2(collisionBounds.Center.X,collisionBounds.Bottom),collisionBounds.Width);
                Sandbox.Self.AddObject(dust);

            }
        }

        public void Enable(Action onFallAction) 
        {
            _onFallAction = onFallAction;
            // The offset starts at -150, so the sprite begins its drop 150 pixels above the
            // resting place.
            drawOffset = new Vector2(0f, -150f);
            _enabled = true;
            Falling = true;
            FallVelocity = Vector2.Zero;
            Position = _initalPosition + new Vector2(_initialArea.Width / 2,_initialArea.Height/2);
        }
    }
}
