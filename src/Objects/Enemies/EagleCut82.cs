/*
 * Builds an eagle enemy that starts in hurt2 and hovers there, bobbing on a cosine path around Y
 * 648. Its other registered states have empty updates. Gravity, solid collision and isSolid are
 * all switched off. The eagle is drawn mirrored, has 2 HP and gives no drops.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace MelneTia.Objects.Enemies
{
    class EagleCut82 : Enemy
    {

        public EagleCut82():base(null, new Core.Animation(Loader.LoadTexture("Enemies/eagle", Loader.ContentGroup.LEVEL)))
        {
            //IDLE
            animation.AddAnimationC("idle", 84, 82, 1, 6, Core.Animation.LoopType.FixedLastFrame, 0, 0);
            //fly
            animation.AddAnimationC("fly", 84, 82, 8, 6, Core.Animation.LoopType.InfiniteLoop, 0, 0);
            // wait is registered with exactly the same frame layout as fly.
            animation.AddAnimationC("wait", 84, 82, 8, 6, Core.Animation.LoopType.InfiniteLoop, 0, 0);
            animation.AddAnimationC("dive", 84, 82, 1, 6, Core.Animation.LoopType.FixedLastFrame, 0, 82);
            animation.AddAnimationC("carry", 84, 82, 6, 6, Core.Animation.LoopType.InfiniteLoop, 0, 0);

            //HIT
            animation.AddAnimationC("hurt", 84, 82, 1, 18, Core.Animation.LoopType.FixedLastFrame, 84, 82);
             animation.AddAnimationC("hurt2", 84, 82, 1, 6, Core.Animation.LoopType.FixedLastFrame, 84 * 6, 0);

            AddState("idle", delegate
            {
            });
            AddState("fly", delegate
            {
            });
            
            AddState("dive", delegate
            {
            });
            AddState("carry", delegate
            {
            });
            AddState("hurt", delegate
            {
            });
            AddState("wait", delegate
            {
            });
            // Random starting phase, so separate eagles do not bob in step.
            idlevariation = RNG.NextFloat() * (float)Math.PI;

            AddState("hurt2", delegate
            {
                // At 0.022 per update, one cycle takes about 286 updates, with Y moving between
                // 646 and 650.
                idlevariation += 0.022f;
                Position.Y = 648 + (float)Math.Cos(idlevariation) * 2;
            });

            ChangeState("hurt2", true);

            ApplyGravity = false;
            collidesWithSolid = false;
            isSolid = false;

            animation.flip = SpriteEffects.FlipHorizontally;

            spriteLayer = 1;
            HP = 2;
        }

        Vector2 targetPosition;
        int swoopCounter;
        float sinCounter;
        float swoopY;

        CustomMarker heroArea;

        /// <summary>
        /// Phase angle in radians for the hurt2 bob.
        /// </summary>
        float idlevariation;


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        bool holdsHero = false;

        public override void CalculateCollisionBounds()
        {
            // A 32-by-40 box centred on Position: (100, 200) gives (84, 180, 32, 40).
            collisionBounds = new Rectangle(ExtensionMethods.intX(Position) - 16, ExtensionMethods.intY(Position) - 20, 32, 40);
        }

        public override string CalculateDrops()
        {
            return "NoDrop";
        }
    }
}
