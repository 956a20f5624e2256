/*
 * Draws a scene prop built from three parts: a background Object2D, the anim character animation
 * at Position, and the grade animation at a fixed world point. Update advances both animations
 * each frame. The constructor selects only idle and closed, so the other animations play only when
 * code elsewhere selects them.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects
{
    class PrincesaZumbie : Object2D
    {
        public Animation anim;
        public Object2D background;
        public Animation grade;
        private Vector2 gradePos;
        public PrincesaZumbie() : base(null)
        {
            spriteLayer = 1;
            ignoresCollision = true;
            isSemiSolid = false;
            isSolid = false;

            anim = new Animation(Loader.LoadTexture("Levels/9/zombie_princess", Loader.ContentGroup.LEVEL));
            anim.AddAnimationC("idle", 33, 54, 1, 32, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
            anim.AddAnimationC("crying", 33, 54, 2, 12, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            // doTheThing reads its frames starting 66 px into the sheet, after the two 33 px
            // frames.
            anim.AddAnimationC("doTheThing", 33, 54, 3, 8, Animation.LoopType.FixedLastFrame, 66, 0, 0, 0, null);
            anim.SetAnimation("idle", false);


            background = new Object2D(Loader.LoadTexture("Levels/9/buraco", Loader.ContentGroup.LEVEL));


            grade = new Animation(Loader.LoadTexture("Levels/9/grade", Loader.ContentGroup.LEVEL));
            // Opening runs frames 10 down to 0 and closing runs 0 up to 10. Each ends on the frame
            // that open or closed then holds.
            grade.AddAnimationC("closed", 64, 64, new int[] {10, 10, 10}, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
            grade.AddAnimationC("opening", 64, 64, new int[] { 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0 }, 2, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
            grade.AddAnimationC("closing", 64, 64, new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, 2, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
            grade.AddAnimationC("open", 64, 64, new int[] {0,0,0}, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
            grade.SetAnimation("closed", false);
        }


        public override void Initialize()
        {
            base.Initialize();
            // The background is placed in Initialize, relative to Position, while gradePos is a
            // fixed world coordinate that does not follow Position.
            this.background.Position = this.Position + new Vector2(17, 27);
            gradePos = new Vector2(9084, 292);
        }

        public override void Update(GameTime gameTime)
        {
          
                anim.Update();
                grade.Update();
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The background is drawn first so that the character and grade appear over it.
            background.Draw(spriteBatch);
            anim.Draw(spriteBatch, this.Position);
            grade.Draw(spriteBatch, gradePos);
        }

    }
}
