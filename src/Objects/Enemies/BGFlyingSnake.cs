/*
 * Provides a snake that takes no damage, starts either on the ground or flying, and reacts to a
 * red beam. On the ground it waits until its position enters the camera bounds, then spawns one
 * RedBeam aimed at itself and raises the optional transform switch. When the beam calls
 * RedBeamTouch, the snake enters wait, whose animation callback moves it to fly. In fly it holds
 * still with zero velocity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Objects.GameObjects;
using MelneTia.Core;
using MelneTia.Scenes;
namespace MelneTia.Objects.Enemies
{
    class BGFlyingSnake : Enemy, IRedBeamable
    {
        public BGFlyingSnake(String path, bool groundStart, Vector2 position, String onTransformSwitch, int firstWaypoint = 0)
            : base(null, new Animation(Loader.LoadTexture("Enemies/aeroSnake", Loader.ContentGroup.LEVEL)))
        {
            this.groundStart = groundStart;
            pathName = path;
            Position = position + new Vector2(16, 16);
            //FLY
            animation.AddAnimationC("fly", 64, 60, 24, 5, Animation.LoopType.InfiniteLoop, 0, 0);
            // The delegate passed with this animation calls ChangeState("fly"), which is how wait
            // leads into fly.
            animation.AddAnimationC("wait", 64, 64, 1, 45, Animation.LoopType.FixedLastFrame, 0, 120, 0, 0, delegate { ChangeState("fly", true); });
            animation.AddAnimationC("hurt", 64, 60, 1, 24, Animation.LoopType.FixedLastFrame, 0, 60);
            animation.AddAnimationC("ground", 64, 64, 6, 6, Animation.LoopType.InfiniteLoop, 0, 120);

            AddState("fly", UpdateFly);
            AddState("hurt", UpdateHurt);
            AddState("ground", UpdateGround);
            AddState("wait", delegate
            {
            });
            ApplyGravity = false;
            collidesWithSolid = false;

            if (groundStart)
            {
                ChangeState("ground", true);
            }
            else
            {
                ChangeState("fly", true);
            }

            this.firstWaypoint = firstWaypoint;

            spriteLayer = 1;

            // This HP is not lowered through Hurt, which returns false without touching it.
            HP = 25000;
            crossbowLock = false;
            // A null or empty name leaves onTransformSwitch null, and UpdateGround then skips
            // setting it.
            if (!String.IsNullOrEmpty(onTransformSwitch))
            {
                this.onTransformSwitch = SwitchManager.local.GetSwitch(onTransformSwitch);
            }
        }

        List<Vector2> path;

        String pathName;
        bool beamAdded = false;
        float sinCount = 0;
        int firstWaypoint;
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }


        bool groundStart = false;
        void UpdateFly()
        {

            sinCount += 0.1f;
            collidesWithSolid = false;
            Velocity = Vector2.Zero;


        }
        Switch onTransformSwitch;
        void UpdateHurt()
        {
        }

        void UpdateGround()
        {
            // Runs the check on each update until the snake's point lies inside the camera bounds;
            // after the first hit, beamAdded stops any further beams for this snake.
            if (Sandbox.Self.camera.GetCameraBounds().Contains(Position.ToPoint()) && !beamAdded)
            {
                Sandbox.Self.AddObject(new GameObjects.RedBeam(this, 0.6f) { spriteLayer = 1 });
                beamAdded = true;
                if (onTransformSwitch != null) onTransformSwitch.value = true;
            }
        }

        public override void PostUpdate()
        {
            base.PostUpdate();
        }
        /// <summary>
        /// Leaves initialization empty and does not call the base version.
        /// </summary>
        public override void Initialize()
        {

        }


        /// <summary>
        /// Called by the beam on contact. It switches to wait, sets tintTimer to 60, and zeroes
        /// velocity with gravity and solid collision off, so the snake holds its place while
        /// waiting.
        /// </summary>
        public void RedBeamTouch()
        {

            ChangeState("wait", true);
            tintTimer = 60;
            ApplyGravity = false;
            collidesWithSolid = false;
            Velocity = Vector2.Zero;
        }

        public override bool Hurt(int damage, int invulTime = 0)
        {
            return false;
        }

        public override void CalculateCollisionBounds()
        {
            // A 64-by-64 box offset 32 left and 32 up from Position, so Position (100, 200) gives
            // (68, 168, 64, 64).
            collisionBounds = new Rectangle(ExtensionMethods.intX(Position) - 32, ExtensionMethods.intY(Position) - 32, 64, 64);
        }

        public override void OnCollide(Object2D otherObject)
        {

            base.OnCollide(otherObject);
        }
    }
}
