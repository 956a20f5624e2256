/*
 * Pairs doors by name and moves the hero from one to its twin through a timed fade. Initialize
 * finds the other door with the same name and keeps its spot as the exit. OnCollide starts a
 * transition when the hero presses up on the door. Update then runs it frame by frame, driving the
 * screen fade, the hero's alpha and the camera. A static flag lets only one door transition at a
 * time, and the instance flag marks which door owns it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Scenes;

namespace MelneTia.Objects
{
    class Door : Object2D
    {
        /// <summary>
        /// Shared by every Door, so while one door is transitioning no other Door can start; other
        /// classes have their own static flags.
        /// </summary>
        static bool transitioning = false;
        public bool localTransitioning = false;
        int transitionCounter = 0;

        protected Vector2 yi;

        Rectangle bounds;
        float sAlpha = 0.0f;

        bool ExitLookLeft = false;

        public bool Enabled;

        public Door(Rectangle area, bool ExitLookLeft)
            : base(null)
        {
            lowPriority = true;

            bounds = area;
            collidesWithSolid = false;

            Enabled = true;

            // Shrinks the trigger by 10 pixels on each horizontal side, so a 64-wide area becomes
            // 44 wide starting at X+10.
            bounds.Inflate(-10, 0);

            this.ExitLookLeft = ExitLookLeft;

            ignoreCollisionWith.Add(typeof(Objects.GameObjects.Coin));
            ignoreCollisionWith.Add(typeof(Door));
            ignoreCollisionWith.Add(typeof(Events.Checkpoint));
            ignoreCollisionWith.Add(typeof(Enemies.Spider));
            ignoreCollisionWith.Add(typeof(InvisibleWall));
            ignoreCollisionWith.Add(typeof(Objects.Enemies.Slime));
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = bounds;
        }

        public override void Initialize()
        {
            foreach (Door d in Sandbox.Self.GetObjects<Door>())
            {
                if (d.name == this.name && d != this)
                {
                    // The exit is the twin's position offset by (16, 32); with no same-named twin,
                    // yi stays at (0, 0).
                    yi = d.Position + new Vector2(16, 32);
                }
            }
            base.Initialize();
        }

        public override void OnCollide(Object2D otherObject)
        {
            // The hero must be on the door and press up, the door must be enabled, and the hero's
            // recent ground history must hold at least one grounded entry.
            if (otherObject is Hero && Controller.KeyPressed(KeyAction.Command.UP) && Sandbox.Self.hero.heroOnGroundInThePast.Contains(true) && Enabled)
            {
                Hero hero = Sandbox.Self.hero;
                if (hero.currentState.name == "idle_locked")
                {
                    return;
                }
                if (hero.currentHP <= 0)
                {
                    return;
                }
                if (hero.currentState.name.Contains("hookshot"))
                {
                    return;
                }
                if (!transitioning )
                {
                    transitioning = true;
                    localTransitioning = true;
                    transitionCounter = 260;
                    hero.Velocity = Vector2.Zero;
                    hero.ChangeState("walkingIn", false);
                    // Undoes this frame's movement so the hero stays where it stood.
                    hero.Position = hero.previousPosition;
                    Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;
                }
            }
        }
        public override void Update(GameTime gameTime)
        {
            // The counter starts at 260 and drops once per frame. From 259 to 180 the screen fades
            // in by 0.0125 per frame (80 steps to 1.0) while the hero fades. At 179 the hero moves
            // to the exit and walks out. From 60 to 1 the screen fades back by 1/60 per frame
            // while the hero reappears. At 0 the hero and camera are released.
            if (transitioning && localTransitioning)
            {
                transitionCounter--;
                if (transitionCounter <= 0)
                {
                    transitioning = false;
                    localTransitioning = false;
                    Sandbox.Self.hero.UnlockHero();
                    Sandbox.Self.cameraManager.overrideHorizontalState = null;
                    Sandbox.Self.cameraManager.gleyOffset = 0;
                    // Faces the hero left when ExitLookLeft is set, otherwise flips the sprite,
                    // and turns the camera the same way.
                    Sandbox.Self.hero.animation.flip = ExitLookLeft ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
                    Sandbox.Self.cameraManager.horizontalState = ExitLookLeft ? CameraManager.HorizontalState.BACKWARDS : CameraManager.HorizontalState.FORWARD;
                }
                else if (transitionCounter <= 60)
                {
                    sAlpha -= 0.0166666675f;
                    Sandbox.Self.hero.animation.alpha += 0.0222222228f;
                }
                else if (transitionCounter == 179)
                {
                    Sandbox.Self.hero.Position = yi;
                    Sandbox.Self.hero.animation.alpha = -0.5f;
                    Sandbox.Self.hero.ChangeState("walkingOut", false);
                }
                else if (transitionCounter >= 180)
                {
                    sAlpha += 0.0125f;
                    if (transitionCounter <= 260)
                    {
                        Sandbox.Self.hero.animation.alpha -= 0.01f;
                    }
                }
                // Pushed on every transition frame, so the screen holds its fade through the quiet
                // stretch between 178 and 61.
                Sandbox.Self.transitionAlpha = sAlpha;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(collisionBounds, Color.LawnGreen);
            }

            base.Draw(spriteBatch);
        }

    }
}
