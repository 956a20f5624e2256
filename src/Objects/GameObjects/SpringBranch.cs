/*
 * A branch that bounces falling objects. Any gravity-bound DynamicObject that collides with solids
 * and touches the branch while moving down has its vertical speed set to the branch's velocity.
 * The hero gets 1.5 times that speed, a restored double jump, a sound, and an exit from attack
 * states. A bounce shows the pressed frame for 7 updates, after which Update returns the branch to
 * the rest frame.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;

namespace MelneTia.Objects.GameObjects
{
    class SpringBranch : Object2D
    {
        private float velocity;

        private int rechargeCounter;

        /// <summary>
        /// Holds 0 or 1, used as a multiplier for both the sprite column and the collision offset.
        /// </summary>
        int facingLeft;

        int type;

        int frame;

        public SpringBranch(float velocity, bool facingLeft, int type) : base(Loader.LoadTexture("Levels/2/Objects/spring_branch",Loader.ContentGroup.LEVEL))
        {
            this.velocity = velocity;
            setOrigin(0,-1);
            this.facingLeft = facingLeft ? 1 : 0;
            this.type = type;
            this.lowPriority = true;
            frame = 0;

            this.isSemiSolid = false;

            SoundManager.CreateSound("Mola arvore", "Content/Sound/Level 2/Mola arvore.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void Update(GameTime gameTime)
        {
            if(rechargeCounter > 0)
            {
                rechargeCounter--;
            }
            else
            {
                frame = 0;
            }

            base.Update(gameTime);
        }

        public override void OnCollide(Object2D otherObject)
        {
            base.OnCollide(otherObject);

            if(otherObject is DynamicObject && otherObject.collidesWithSolid && (otherObject as DynamicObject).ApplyGravity)
            {
                DynamicObject obj = otherObject as DynamicObject;
                if(obj.Velocity.Y > 0)
                {
                    obj.Velocity.Y = velocity;
                    if (otherObject is Hero)
                    {
                        Sandbox.Self.hero.canDoubleJump = true;
                        SoundManager.PlaySceneSoundFX("Mola arvore", false).setVolume(0.5f);
                        // For example, a branch velocity of -6 sends the hero off at -9.
                        obj.Velocity.Y *= 1.5f;

                        if (Sandbox.Self.hero.currentState.name.Contains("attack"))
                        {
                            Sandbox.Self.hero.ChangeState("jump", false);
                            Sandbox.Self.hero.ApplyGravity = true;
                        }
                    }
                    rechargeCounter = 7;
                    frame = 1;
                }
                
            }
        }

		public override void CalculateCollisionBounds ()
		{
            
            // A 90x24 box, shifted 36 pixels right when facing right and flush with the position
            // when facing left.
            collisionBounds = new Rectangle (Position.intX()+36*(1-facingLeft), Position.intY(), 90,24);

            
		}

		public override void Draw (SpriteBatch spriteBatch)
		{
            // Sheet layout uses one 128-wide column per facing and a 70-tall row per type holding
            // two 35-pixel frames, so type 1 in the pressed frame reads from y = 105.
            sourceRectangle = new Rectangle(128 * facingLeft, 70 * type + 35 * frame, 128, 35);
            spriteBatch.Draw(texture, Position, sourceRectangle, Color.White);
            
		}
    }
}
