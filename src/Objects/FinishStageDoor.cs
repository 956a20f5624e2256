/*
 * Ends the stage when the hero enters a door, and can be held shut until a named switch is on.
 * OnCollide stops the stage timer, raises the HeroOnDoor and ChangeStageTrigger switches, and
 * locks the hero into walking in. Update counts 260 frames down: at frame 179 it sets the next
 * world and stage and scores the run, and at 0 it releases the hero and camera. The static flag
 * belongs to this class, so it only blocks other FinishStageDoor instances.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Scenes;

namespace MelneTia.Objects
{
    class FinishStageDoor : Object2D
    {
        static bool transitioning = false;
        bool localTransitioning = false;
        int transitionCounter = 0;

        Rectangle bounds;
        float sAlpha = 0000000000.0f;
        private int stage;
        private int world;
        private Switch targetSwitch;

        public FinishStageDoor(Rectangle area, int world, int stage, string targetSwitch)
            : base(null)
        {
            this.stage = stage;
            this.world = world;

            lowPriority = true;

            bounds = area;
            collidesWithSolid = false;
            // Trims 10 pixels off each horizontal side of the trigger.
            bounds.Inflate(-10, 0);

            // An empty switch name leaves targetSwitch null, so the door is always open.
            if (targetSwitch != "")
            {
                this.targetSwitch = SwitchManager.local.GetSwitch(targetSwitch);
            }
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = bounds;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is Hero && Controller.KeyPressed(KeyAction.Command.UP) && Sandbox.Self.hero.heroOnGroundInThePast.Contains(true))
            {

                // A configured switch that is still off keeps the door shut.
                if (this.targetSwitch != null && !this.targetSwitch.value) {
                    return;
                }

                if ((otherObject as Hero).currentState.name == "idle_locked")
                {
                    return;
                }
                if ((otherObject as Hero).currentHP <= 0)
                {
                    return;
                }
                if (!transitioning )
                {
                    transitioning = true;
                    localTransitioning = true;
                    transitionCounter = 260;

                    MelneTia.src.Engine.StageTimeCounter.StopTime();

                        // The switch name includes this door's name, so each finish door raises
                        // its own switch.
                        SwitchManager.local.SetSwitch("HeroOnDoor" + name, true);
                        SwitchManager.local.SetSwitch("ChangeStageTrigger", true);

                    Sandbox.Self.hero.Velocity = Vector2.Zero;
                    Sandbox.Self.hero.ChangeState("walkingIn", false);
                    // Moves the hero back to its last position so it stops where it stood when up
                    // was pressed.
                    Sandbox.Self.hero.Position = Sandbox.Self.hero.previousPosition;
                    Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;
                }
            }
        }
        public override void Update(GameTime gameTime)
        {
            if (transitioning && localTransitioning)
            {
                // Each branch returns, so at most one branch runs per frame.
                transitionCounter--;
                if (transitionCounter <= 0)
                {
                    transitioning = false;
                    localTransitioning = false;
                    Sandbox.Self.hero.UnlockHero();
                    Sandbox.Self.cameraManager.overrideHorizontalState = null;
                    Sandbox.Self.cameraManager.gleyOffset = 0;
                    return;
                }
                else if (transitionCounter <= 60)
                {
                    // Over the final 60 frames the hero's alpha rises by 1/45 per frame.
                    sAlpha -= 0.0166666675f;
                    Sandbox.Self.hero.animation.alpha += 0.0222222228f;
                    return;
                }
                else if (transitionCounter == 179)
                {
                    // The next stage and world come from the constructor, and the checkpoint is
                    // reset to 0.
                    Sandbox.Self.nextStage = stage;
                    Sandbox.Self.nextWorld = world;
                    Sandbox.Self.checkPoint = 0;

                    Sandbox.Self.scoreboard.CalculateFinalScore();
                    return;
                }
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
