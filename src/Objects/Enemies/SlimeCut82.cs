/*
 * Builds a slime enemy that starts in tube, where it bobs on a cosine path around Y 745. It has 8
 * HP, no gravity and no drops. Its collision box is shorter while the state is hurt.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
namespace MelneTia.Objects.Enemies
{
    class SlimeCut82 : Enemy
    {
        bool left;

        bool ded = false;
        float idlevariation;
        public SlimeCut82():base(null, new Animation(Loader.LoadTexture("Enemies/slime", Loader.ContentGroup.LEVEL)))
        {
            //IDLE
            animation.AddAnimationC("idle", 64, 64, 8, 7, Animation.LoopType.InfiniteLoop, 0, 0);
            //WALKING
            animation.AddAnimationC("walk", 64, 64, 8, 7, Animation.LoopType.InfiniteLoop, 0, 64);
            //HIT
            animation.AddAnimationC("hurt", 64, 64, 1, 32, Animation.LoopType.FixedLastFrame, 0, 128);
            animation.AddAnimationC("tube", 64, 64, 1, 32, Animation.LoopType.FixedLastFrame, 384, 64 * 2);
            

            AddState("idle", delegate
            {
            });
            AddState("walk", delegate
            {
            });
            AddState("hurt", delegate
            {
            });

            // Random starting phase, so slimes placed together do not bob in unison.
            idlevariation = RNG.NextFloat() * (float)Math.PI;

            AddState("tube", delegate
            {
                // At 0.021 per update, a cycle takes about 299 updates, with Y between 743 and
                // 747.
                idlevariation += 0.021f;
                Position.Y = 745 + (float)Math.Cos(idlevariation) * 2;
            });
     
            HP = 8;

            ApplyGravity = false;
            spriteLayer = 1;
                ChangeState("tube", true);
        }

       public override void CalculateCollisionBounds()
        {
            // Both boxes start 15 left and 5 above Position and are 30 wide; hurt is 24 high
            // instead of 36. So Position (100, 200) gives (85, 195, 30, 24) when hurt and (85,
            // 195, 30, 36) otherwise.
            if (currentState.name == "hurt")
            {
                collisionBounds = new Rectangle(ExtensionMethods.intX(Position) - 15, ExtensionMethods.intY(Position) - 5, 30, 24);
            }
            else
            {
                collisionBounds = new Rectangle(ExtensionMethods.intX(Position) - 15, ExtensionMethods.intY(Position) - 5, 30, 36);
            }
        }


       public override string CalculateDrops()
       {
           return "NoDrop";
       }
    }
}
