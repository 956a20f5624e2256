/*
 * Builds a mimic enemy that starts in hurt, where it bobs on a cosine path around Y 601 and turns
 * gravity off. Its other states have empty updates. Frame sizes come from a 17-by-3 grid over the
 * texture, except idle, which uses a fixed width of 70. Collisions are ignored in two named
 * states, and the debug draw outlines hitBox on certain animation frames.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
namespace MelneTia.Objects.Enemies
{
    class MimicCut82 : Enemy
    {
        public MimicCut82(Vector2 position, bool direita)
            : base(Loader.LoadTexture("Enemies/mimic", Loader.ContentGroup.LEVEL), null)
        {
            this.Position = position;
            Position.X += 16;
            animation = new Animation(texture);

            // Integer division of the texture size truncates before the result becomes a float.
            float cellWidth = texture.Width / 17;
            float cellHeight = texture.Height / 3;

            animation.AddAnimationC("superIdle", (int)cellWidth, (int)cellHeight,
                1, 10, Animation.LoopType.FixedLastFrame, 0, (int)cellHeight, 0, -16);

            animation.AddAnimationC("attack", (int)cellWidth, (int)cellHeight,
               16, 4, Animation.LoopType.FixedLastFrame, 0, (int)cellHeight, 0, -16);

            animation.AddAnimationC("idle", 70, (int)cellHeight,
               6, 5, Animation.LoopType.InfiniteLoop, 0, 0, 0, -16);

            animation.AddAnimationC("hurt", (int)cellWidth, (int)cellHeight, 1, 5, Animation.LoopType.FixedLastFrame, 0, (int)cellHeight * 2, 0, -16);
            // hurt and dead are registered with identical arguments.
            animation.AddAnimationC("dead", (int)cellWidth, (int)cellHeight, 1, 5, Animation.LoopType.FixedLastFrame, 0, (int)cellHeight * 2, 0, -16);

            AddState("superIdle", delegate
            {
            });
            AddState("attack", delegate
            {
            });
            AddState("idle", delegate
            {
            });
            idlevariation = RNG.NextFloat() * (float)Math.PI;
            AddState("hurt", delegate
            {
                // At 0.021 per update, one cycle takes about 299 updates, with Y moving between
                // 599 and 603.
                idlevariation += 0.021f;
                Position.Y = 601 + (float)Math.Cos(idlevariation) * 2;
                // Gravity is turned off only when this state runs, not in the constructor, so it
                // becomes false on the first hurt update.
                ApplyGravity = false;

            });
            AddState("dead", delegate
            {
            });
            ChangeState("hurt", true);

          
            HP = 10;
            
            damageTint = Color.GhostWhite;

          
            spriteLayer = 1;


            // When direita is true the sprite is flipped horizontally; when false, the texture's
            // own facing is kept.
            if (direita)
            {
                animation.flip = SpriteEffects.FlipHorizontally;
            }

        }

        int counterBeginTransform = 0;
        bool transforming = false;
        bool boolShaking = false;
        float idlevariation;

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(ExtensionMethods.intX(Position) - 16, ExtensionMethods.intY(Position) - 16, 32, 32);
        }

        public override void OnCollide(Object2D otherObject)
        {

            // Collisions are dropped while the current state is named dying or superIdle; every
            // other state goes to the base handler.
            if (currentState.name == "dying")
                return;
            if (currentState.name == "superIdle")
            {
                return;
            }

            base.OnCollide(otherObject);
        }

        public override string CalculateDrops()
        {
            return "NoDrop";
        }

        int counterBackIdle = 0;
        int counterDead = 0;

        public override void Draw(SpriteBatch spriteBatch)
        {
            {
                base.Draw(spriteBatch);
                if (HeroGame.DrawDebug)
                {

                    // hitBox is outlined in red over the normal sprite only when
                    // HeroGame.DrawDebug is set and the frame is 8 through 12.
                    if (animation.currentFrame >= 8 && animation.currentFrame < 13)
                    {
                        spriteBatch.DrawRectangle(hitBox, Color.Red);
                    }
                }
            }
        }
        Rectangle hitBox;
        bool isHeroToTheRight = false;
    }
}
