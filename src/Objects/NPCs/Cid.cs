/*
 * Shows a stationary NPC whose animations are cut from a sheet split into an 8 by 3 grid. Its only
 * state with logic moves from wakingUp to idleWokeUp once that animation ends, and the starting
 * state is picked from the current world and stage. It has no interaction code of its own, so talk
 * and wakingUp are entered only through calls to ChangeState.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using MelneTia.Objects.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MelneTia.Engine;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.NPCs
{
    class CidBarbudo:Character
    {
        public CidBarbudo(): base(
            Loader.LoadTexture("NPCs/cid", Loader.ContentGroup.LEVEL))
        {
            // For example, a 512 by 192 sheet gives 64 by 64 frames. Idle starts at column 2 of
            // row 1, wakingUp at column 6 of row 1, and talk at column 0 of row 2.
            int spritew = animation.spriteSheet.Width / 8;
            int spriteh = animation.spriteSheet.Height / 3;
            animation.AddAnimationC("idle", spritew, spriteh, 4, 16, Animation.LoopType.InfiniteLoop, spritew*2, spriteh);
            animation.AddAnimationC("wakingUp", spritew, spriteh, 2, 9, Animation.LoopType.FixedLastFrame, spritew * 6, spriteh);
            // The array spells out the step sequence: frame 1 fifteen times, then 2, 3, 3, 4, 4,
            // 5, 5, 5 and 0.
            animation.AddAnimationC("idleWokeUp", spritew, spriteh, new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 2, 3,3,4,4,5,5,5,0}, 7, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("talk", spritew, spriteh, 2, 9, Animation.LoopType.InfiniteLoop, 0, spriteh*2);
            AddState("idle", delegate { });
            AddState("talk", delegate { });
            AddState("wakingUp", UpdateWakingUp);
            AddState("idleWokeUp", delegate { });
            
            if(Sandbox.Self.currentWorld!=5 && Sandbox.Self.currentStage!=3)
                ChangeState("idle");
            else ChangeState("idleWokeUp");
            spriteLayer = 2;
        }
        
        public void UpdateWakingUp()
        {
            // wakingUp holds its last frame, so this stays in that pose until animationEnded is
            // true.
            if(animation.animationEnded)
            {
                ChangeState("idleWokeUp");
            }
        }

        bool positionFix;
        public override void Update(GameTime gameTime)
        {
            // Shifts X one pixel left, only on the first update.
            if (!positionFix)
            {
                Position.X-=1;
                positionFix = true;
            }
            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 64, 64).CenterOnTopLeft();
        }
    }
}
