/*
 * Runs a pettable dog NPC that exists only once world8Beaten is set. Pressing select while
 * overlapping it turns the dog toward the hero and chains three animations through their finish
 * callbacks: cuddle1 leads to cuddle2, cuddle2's end frees the hero and starts tailWhip, and
 * tailWhip's end restores the hero's attack and returns to idle. The hero is locked, stopped and
 * put in its cuddling state for the first two.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using MelneTia.Objects.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MelneTia.Engine;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core.Objects;

namespace MelneTia.Objects.NPCs
{
    class CaramelDog:Character
    {
        /// <summary>
        /// Tracks the current flip, so the sprite is turned only when the hero is on the other
        /// side.
        /// </summary>
        bool _facingRight;
        public CaramelDog():base(Loader.LoadTexture("NPCs/carameldog-Sheet", Loader.ContentGroup.LEVEL))
        {
            animation.AddAnimationC("idle", 47, 42, 4, 8, Animation.LoopType.InfiniteLoop);
            // Frame offsets are pixels on 47-wide columns: 188 is column 4, 282 is column 6 and
            // 470 is column 10.
            animation.AddAnimationC("cuddle1", 47, 42, 6, 8, Animation.LoopType.FixedLastFrame,frameCoordX: 188, onFinishAnimation: ()=>ChangeState("cuddle2"));
            animation.AddAnimationC("cuddle2", 47, 42, 4, 8, Animation.LoopType.FixedLastFrame, frameCoordX: 282, onFinishAnimation: ()=>EndCuddling());
            animation.AddAnimationC("tailWhip", 47, 42, 6, 10, Animation.LoopType.LoopOnce, frameCoordX: 470, onFinishAnimation:  () => EndTailWhip());
            AddState("idle", UpdateIdle);
            // These states have no update logic; they advance only through the animation finish
            // callbacks.
            AddState("cuddle1",null);
            AddState("cuddle2",null);
            AddState("tailWhip", null);
            ChangeState("idle");
            spriteLayer = 4;
            _facingRight = true;
            if(!Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("world8Beaten"))
            {
                // Killed at construction when world8Beaten is unset, so that save never shows the
                // dog.
                kill = true;
            }
        }

        void EndCuddling()
        {
            ChangeState("tailWhip");
            Sandbox.Self.hero.ChangeState("idle",false);
            Sandbox.Self.hero.UnlockHero();
        }
        void EndTailWhip()
        {
            Sandbox.Self.hero.canAttack = true;
            ChangeState("idle");
        }

        void UpdateIdle()
        {
            if(Sandbox.Self.hero.collisionBounds.Intersects(collisionBounds) && Controller.IsSelectPressed())
            {
                // Granted on every interaction.
                AchievementSystem.Achieve(42);
                //If it's on the left when you approach, face left
                if(Position.X > Sandbox.Self.hero.Position.X && _facingRight)
                {
                    animation.flip = SpriteEffects.FlipHorizontally;
                    _facingRight = false;
                }
                else //Else, face right
                    if (Position.X < Sandbox.Self.hero.Position.X && !_facingRight)
                {
                    animation.flip = SpriteEffects.None;
                    _facingRight = true;
                }
                ChangeState("cuddle1");
                Sandbox.Self.hero.LockHero();
                Sandbox.Self.hero.ChangeState("cuddling",false);
                Sandbox.Self.hero.Velocity = Vector2.Zero;
                // Attack stays off until EndTailWhip, which runs after EndCuddling has already
                // unlocked the hero.
                Sandbox.Self.hero.canAttack = false;
            }
        }

        public override void CalculateCollisionBounds()
        {
            // 55 pixels wide, wider than the 47-pixel frame.
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 55, 42).CenterOnTopLeft();
        }
    }
}
