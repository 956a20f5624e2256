/*
 * Builds a snake enemy whose armored flag picks the sprite sheet, frame layouts and HP: 5 when
 * armored, 3 otherwise. It starts in hurt, where it bobs on a cosine path around Y 736, and its
 * other states have empty updates. The constructor stores the death and damage switch names,
 * disables gravity and sets the collision offset, damage tint, gold average and sprite layer.
 * CalculateDrops yields no drop.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace MelneTia.Objects.Enemies
{
    class SnakeCut82 : Enemy
    {
        bool left;
        float minX;
        float maxX;
        int attackDelayTimer = new int();
        int chargeMeleeAttackTimer = new int();
        int counter = 0;
        bool wanderer;
        float idlevariation;
        private FMOD.Channel attackFxChannel;
        /// <summary>
        /// armored defaults to false, which selects the snake sheet; true selects yellow_snake.
        /// </summary>
        public SnakeCut82(int minX, int maxX, String onDeathSwitch, String onDamageSwitch, bool armored = false)
            : base(armored ? Loader.LoadTexture("Enemies/yellow_snake", Loader.ContentGroup.LEVEL) : Loader.LoadTexture("Enemies/snake", Loader.ContentGroup.LEVEL))
        {

            animation = new Core.Animation(texture);


            //IDLE
            animation.AddAnimationC("idle", 64, 64, 1, 32, Core.Animation.LoopType.FixedLastFrame, 0, 0);
            //WALKING
            animation.AddAnimationC("walk", 64, 64, 6, 6, Core.Animation.LoopType.InfiniteLoop, 0, 0);
            //ATACK
            if (armored)
            {
                // Both branches register the same animation names with different frame layouts, so
                // the state names below resolve either way.
                animation.AddAnimationC("attack", 64, 70, 6, 8, Core.Animation.LoopType.FixedLastFrame, 320, 64, 0, 3);
                //HIT
                animation.AddAnimationC("hurt", 74, 68, new[] { 0, 0 }, 32, Core.Animation.LoopType.FixedLastFrame, 0, 134);
                //DEAD
                animation.AddAnimationC("dying", 64, 64, 1, 32, Core.Animation.LoopType.FixedLastFrame, 0, 134);
                animation.AddAnimationC("recover", 74, 68, new[] { 1, 1 }, 8, Core.Animation.LoopType.FixedLastFrame, 0, 134, 0, -2);
                animation.AddAnimationC("chargingMelee", 64, 70, 5, 8, Core.Animation.LoopType.FixedLastFrame, 0, 64, 0, 3);

            }
            else
            {
                animation.AddAnimationC("attack", 64, 64, 6, 8, Core.Animation.LoopType.FixedLastFrame, 320, 64);
                //HIT
                animation.AddAnimationC("hurt", 64, 64, new[] { 0, 0 }, 32, Core.Animation.LoopType.FixedLastFrame, 0, 128);
                //DEAD
                animation.AddAnimationC("dying", 64, 64, 1, 32, Core.Animation.LoopType.FixedLastFrame, 0, 128);
                animation.AddAnimationC("recover", 64, 64, new[] { 0, 0 }, 4, Core.Animation.LoopType.FixedLastFrame, 64, 128);
                animation.AddAnimationC("chargingMelee", 64, 64, 5, 8, Core.Animation.LoopType.FixedLastFrame, 0, 64);
            }

            // Random starting phase, so snakes placed together do not bob in unison.
            idlevariation = RNG.NextFloat() * (float)Math.PI;
            AddState("idle", delegate
                {
                });
            AddState("walk", delegate
            {
            });
            AddState("attack", delegate
            {
            });
            AddState("hurt", delegate
            {
                // At 0.021 per update, a full cycle takes about 299 updates, with Y moving between
                // 734 and 738.
                idlevariation += 0.021f;
                Position.Y = 736 + (float)Math.Cos(idlevariation) * 2;
            });
            AddState("dying", delegate
            {
            });
            AddState("charging", delegate
            {
            });
            AddState("chargingMelee", delegate
            {
            });
            AddState("recover", delegate
            {
            });
            ChangeState("hurt", true);
            if (armored)
            {
                HP = 5;
            }
            else
            {
                HP = 3;
            }

            Offset = new Rectangle(25, 30, -50, -30);
            // The this qualifier is needed because the parameters shadow the inherited members;
            // without it, each assignment would write the parameter to itself.
            this.onDeathSwitch = onDeathSwitch;
            this.onDamageSwitch = onDamageSwitch;
            chargeMeleeAttackTimer = 0;
            wanderer = true;
            damageTint = Color.GhostWhite;
            averageGoldDrop = 5;
            // Gravity is off; the hurt state sets Position.Y outright on each update instead.
            ApplyGravity = false;
            spriteLayer = 1;
        }

        /// <summary>
        /// Returns the fixed string NoDrop regardless of averageGoldDrop.
        /// </summary>
        public override string CalculateDrops()
        {
            return "NoDrop";
        }




    }
}
