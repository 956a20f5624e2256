/*
 * A one-shot lightning strike over a target. The 64×444 animation is placed so its bottom meets
 * the target's collision bottom, centred horizontally, and it plays once. When the animation's
 * time counter reaches 24, it plays the bolt sound and adds a screen flash. When the animation
 * finishes, the beam removes itself and calls RedBeamTouch on the target if the target implements
 * IRedBeamable.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core.Objects;
using MelneTia.Core;

namespace MelneTia.Objects.GameObjects
{
    class RedBeam : Object2D
    {
        Object2D targetObject;
        int counter;

        Rectangle drawRect;
        Rectangle objBounds;
        Animation anim;

        float volume;
        public RedBeam(Object2D targetObject, float volume = 0.6f) : base(Loader.LoadTexture("Objects/redBeam"))
        {
            anim = new Animation(Loader.LoadTexture("Objects/thunderbolt"));

            anim.AddAnimationC("boom", 64, 444, new int[] { 6, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, 
                4, 
                Animation.LoopType.LoopOnce,
                0,
                0,
                0,
                0,
                null);

            anim.SetAnimation("boom", false);

            SoundManager.CreateSound("Bolt", "Content/Sound/Level 5/Bolt.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            this.volume = volume;

            this.targetObject = targetObject;
            // Stored once; the draw position also comes from the bounds at construction, so the
            // beam does not follow a moving target.
            objBounds = targetObject.collisionBounds;

            spriteLayer = 4;
            lowPriority = true;

            // Subtracting 32 centres the 64-wide frame; subtracting 444 lifts the frame so its
            // bottom is at the target's bottom.
            Position = new Vector2(targetObject.collisionBounds.Center.X - 32, targetObject.collisionBounds.Bottom - 444);
        }

        /// <summary>
        /// Left empty, so no collision bounds are computed and the beam does not hit things itself.
        /// </summary>
        public override void CalculateCollisionBounds()
        {

        }
        public override void Update(GameTime gameTime)
        {
            // Checked before anim.Update with an exact match, so the sound and flash fire once, on
            // the update where the counter equals 24.
            if(anim.timeCounter == 24)
            {
                SoundManager.PlaySceneSoundFX("Bolt").setVolume(volume);
                Scenes.Sandbox.Self.AddObject(new ScreenFlash(2, 0.2f));
            }

            anim.Update();
            if (anim.currentAnimation.isFinished)
            {
                kill = true;

                // The target's effect runs only when the strike ends, not at the flash.
                if(targetObject is IRedBeamable)
                {
                    (targetObject as IRedBeamable).RedBeamTouch();
                }
            }
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            anim.Draw(spriteBatch, Position);
        }


    }
}
