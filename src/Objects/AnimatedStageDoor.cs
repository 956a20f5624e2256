/*
 * A stage exit door that plays an opening animation and runs a timed transition to another stage
 * when the hero presses up inside it. OnCollide checks the entry conditions and starts the
 * transition. Update counts it down, sets the next stage partway through, changes the hero's alpha
 * near the end and releases the hero and camera when it runs out. The static flag is shared by
 * every door, so only one transition can begin at a time, while each door's own flag marks whether
 * it is the one counting.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using MelneTia.src.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects
{
    class AnimatedStageDoor : Object2D
    {
        //--Fields--
        static bool transitioning;
        private bool localTransitioning;
        private int transitionCounter;
        Rectangle bounds;
        float sAlpha;
        int stage,world;
        Switch targetSwitch;
        Animation anim;

        public AnimatedStageDoor(Rectangle area, int world, int stage, string targetSwitch, bool startsALittleOpen) : base(null)
        {
            this.stage = stage;
            this.world = world;
            lowPriority = true;
            bounds = area;
            collidesWithSolid = false;
            // The collision area is 10 pixels narrower on each side than the given rectangle.
            bounds.Inflate(-10, 0);
            anim = new Animation(Loader.LoadTexture("Objects/custom_door_1", Loader.ContentGroup.LEVEL));
            int xS = 0;
            int frame = 11;
            // A door that starts a little open reads its frames from 64 pixels further right in
            // the sheet, and its opening animation has 10 frames instead of 11.
            if (startsALittleOpen)
            {
                xS = 64;
                frame = 10;
            }
            anim.AddAnimationC("closed", 64, 96, 1, 6, Animation.LoopType.InfiniteLoop,xS);
            anim.AddAnimationC("opening", 64, 96, frame, 6, Animation.LoopType.FixedLastFrame, xS);
            anim.SetAnimation("closed", false);
            // An empty switch name leaves targetSwitch null, and the door then opens without a
            // switch.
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
            // Entry needs the up key this frame and the hero to have been on the ground in at
            // least one of its recently recorded frames.
            if(otherObject is Hero && Controller.KeyPressed(KeyAction.Command.UP) && Sandbox.Self.hero.heroOnGroundInThePast.Contains(true))
            {
                if (targetSwitch != null)
                {
                    if (!targetSwitch.value)
                        return;
                }
                if ((otherObject as Hero).currentState.name == "idle_locked")
                {
                    return;
                }
                if ((otherObject as Hero).currentHP <= 0) //was already dead before the transition started
                {
                    return;
                }
                if (!transitioning)
                {
                    anim.SetAnimation("opening", false);
                    transitioning = true;
                    localTransitioning = true;
                    // The transition lasts four seconds plus 20 frames, counted down once per
                    // Update.
                    transitionCounter = TimeSystem.SECOND * 4 + 20;
                    StageTimeCounter.StopTime();
                    SwitchManager.local.SetSwitch("HeroOnDoor" + name, true);
                    SwitchManager.local.SetSwitch("ChangeStageTrigger", true);
                    Sandbox.Self.hero.Velocity = Vector2.Zero;
                    Sandbox.Self.hero.ChangeState("walkingIn", false);
                    // The hero is put back at its previous position, undoing this frame's movement
                    // into the door.
                    Sandbox.Self.hero.Position = Sandbox.Self.hero.previousPosition;
                    Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            anim.Update();
            if (transitioning && localTransitioning)
            {
                transitionCounter--;
                if(transitionCounter <= 0)
                {
                    // Clearing both flags lets any door start a new transition.
                    transitioning = false;
                    localTransitioning = false;
                    Sandbox.Self.hero.UnlockHero();
                    Sandbox.Self.cameraManager.overrideHorizontalState = null;
                    Sandbox.Self.cameraManager.gleyOffset = 0;
                }
                else if(transitionCounter <= TimeSystem.SECOND)
                {
                    //Fade out the stage
                    sAlpha -= 1f / TimeSystem.SECOND;

                    //Fade out the hero
                    Sandbox.Self.hero.animation.alpha += 1f / 45;
                }
                else if(transitionCounter == 179)
                {
                    // The next stage and world are set, the checkpoint is cleared and the final
                    // score is computed once, on the frame when the counter reads 179.
                    Sandbox.Self.nextStage = stage;
                    Sandbox.Self.nextWorld = world;
                    Sandbox.Self.checkPoint = 0;
                    Sandbox.Self.scoreboard.CalculateFinalScore();
                }
            }
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(collisionBounds, Color.LawnGreen);
            }
            anim.Draw(spriteBatch, Position);
        }
    }
}
