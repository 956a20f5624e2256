/*
 * Shows a title card at the start of a stage: a banner animation across the screen followed by the
 * stage and act titles. Update runs a counter-driven sequence: wait 120 updates, play the banner
 * opening, slide the stage title in, hold it, slide it out, then play the banner in reverse and
 * remove the object. Draw places everything relative to the screen origin.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Engine.Core;
using MelneTia.Core;

namespace MelneTia.Objects.GameObjects
{
    class StageIntro : AnimatedObject
    {
        Texture2D stageTexture, actTexture;

        int counter;
        float overlayAlpha;
        float stageX = -400;

        int world;

        public StageIntro(int world, int act)
            : base(Loader.LoadTexture("Hud/stage_intro", Loader.ContentGroup.LEVEL))
        {
            // Shown only when starting from checkpoint 0.
            if (Sandbox.Self.checkPoint != 0)
                kill = true;

            try
            {
                stageTexture = Loader.LoadLanguageDependentTexture("Hud/StageTitles/stage_" + world + "-" + act, Loader.ContentGroup.LEVEL);
            }
            catch
            {
                // If the title texture for this world and act fails to load, the first stage title
                // is used instead and the intro is cancelled.
                stageTexture = Loader.LoadLanguageDependentTexture("Hud/StageTitles/stage_" + 1, Loader.ContentGroup.LEVEL);
                kill = true;
            }

            // World 11 loads no act texture, and Draw skips it under the same test.
            if( world != 11 )
                actTexture = Loader.LoadLanguageDependentTexture("Hud/StageTitles/act_" + act, Loader.ContentGroup.LEVEL);

            collidesWithSolid = false;
            ignoresCollision = true;

            animation.AddAnimationC("idle", 320, 107, 1, 2, Animation.LoopType.FixedLastFrame, 0, 0);
            animation.AddAnimationC("appear", 320, 107, 12, 2, Animation.LoopType.FixedLastFrame, 0, 0);

            animation.SetAnimation("idle", false);

            spriteLayer = 5;
            this.world = world;
        }

        public override void Update(GameTime gameTime)
        {
            if (animation.Is("idle"))
            {
                counter++;
                if (counter >= 120)
                {
                    animation.SetAnimation("appear", false);
                    counter = 0;
                }
            }

            if (!animation.invertAnimation && animation.Is("appear") && animation.currentAnimation.isFinished)
            {
                // The counter restarts from zero once the banner has opened, and it times the
                // title motion.
                counter++;

                //Alpha
                if (overlayAlpha < 3)
                    overlayAlpha += 0.025f;

                //Texture Pos
                if (counter.Between(0, 60))
                    stageX = (float)Tween.BackEaseOut(counter, 0, 720, 60) - 400;
                // From 270 to 330 the title slides from 320 out to 1040, following the 60-update
                // slide-in from -400 to 320 with a back-ease overshoot. overlayAlpha climbs by
                // 0.025 per update toward 3. The act title uses overlayAlpha - 2, so it shows only
                // after about 80 updates.
                if (counter.Between(270, 330))
                {
                    stageX = (float)Tween.BackEaseIn(counter - 270, 0, 720, 60) + 320;
                    overlayAlpha -= 0.025f;
                }

                // At 330 the banner plays backwards. Clearing isFinished lets the reversed
                // playback run and later report completion.
                if (counter >= 330)
                {
                    animation.invertAnimation = true;
                    animation.currentAnimation.isFinished = false;
                    counter = 0;
                }
            }

            //Alpha
            if (animation.invertAnimation && overlayAlpha > 0)
                overlayAlpha -= 0.05f;

            // Removed once the reversed banner finishes.
            if (animation.invertAnimation && animation.currentAnimation.isFinished)
                kill = true;

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Rectangle cameraRect = Sandbox.Self.camera.GetCameraBounds();
            // Zeroing the origin keeps the card at fixed screen coordinates, using only the
            // camera's size.
            cameraRect.X = 0;
            cameraRect.Y = 0;
            animation.flip = SpriteEffects.None;

            // Three 320-wide panels span x 0 to 960, and the last one is mirrored. The flip is
            // reset on every draw.
            animation.Draw(spriteBatch, new Vector2(cameraRect.Left, cameraRect.Top + 60));
            animation.Draw(spriteBatch, new Vector2(cameraRect.Left + 320, cameraRect.Top + 60));

            animation.flip = SpriteEffects.FlipHorizontally;
            animation.Draw(spriteBatch, new Vector2(cameraRect.Left + 640, cameraRect.Top + 60));

            // stageX is shifted by 106 to give the title's centre point.
            spriteBatch.DrawCentered(stageTexture, new Vector2(cameraRect.Left + stageX + 106, cameraRect.Top + 108), Color.White * overlayAlpha);
            if( world != 11 )
                spriteBatch.DrawCentered(actTexture, new Vector2(cameraRect.Center.X - 2, cameraRect.Top + 138), Color.White * (overlayAlpha - 2));
        }
    }
}
