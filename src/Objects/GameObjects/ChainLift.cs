/*
 * A chain-hung platform that starts rising once the hero stands on it and carries whatever stands
 * on top. When its whole shaft leaves the camera view, it replaces itself with a fresh copy at the
 * start point. Update accelerates it toward the ceiling, eases it to rest, and moves riders by the
 * same amount; OnCollide arms it and collects riders; Draw adds chains from the platform up to the
 * ceiling. A looping gear sound starts at creation and is paused or unpaused on each update.
 */
using System.Linq;
namespace MelneTia.Objects.GameObjects
{
    using System.Collections.Generic;
    using MelneTia.Core;
    using MelneTia.Engine.Utils;
    using MelneTia.Objects.Enemies;
    using MelneTia.Scenes;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    internal class ChainLift : Object2D
    {
        private bool activated;
        private bool finished;
        private float velocity;
        private bool isBig;
        private Texture2D chain;
        private float targetY;
        private float engineOffset;
        private Vector2 initialPosition;
        private List<DynamicObject> collidedObjects = new List<DynamicObject>();
        FMOD.Channel sound;
        /// <summary>
        /// ceiling is the Y of the shaft top; the lift counts as finished once Position.Y is within
        /// 112 pixels of it.
        /// </summary>
        public ChainLift(float ceiling, bool isBig, Vector2 position) : base(Loader.LoadTexture("Objects/7/lift"+(isBig ? "" : "2"), Loader.ContentGroup.LEVEL))
        {
            this.isBig = isBig;
            targetY = ceiling;
            initialPosition = position;
            Position = position;
            setOrigin(0, 0);
            chain = Loader.LoadTexture("Objects/7/chainV", Loader.ContentGroup.LEVEL);
		    isSolid = true;
            collidesWithSolid = false;

		    SoundManager.CreateSound("Engrenagens", "Content/Sound/Level 7/Engrenagens.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
		    sound=SoundManager.PlaySceneSoundFX("Engrenagens", true);
		    sound.setVolume(0);
        }

        public override void Update(GameTime gameTime)
        {
            bool t=true;
            if(activated)
            {
                // t means paused: the gear sound plays only while the lift moves faster than 0.05
                // and is on screen.
                t = (velocity < 0.05f || !onScreen);
                // Speed grows by 0.01 per update up to about 0.75, which from rest takes about 75
                // updates; after finishing it steps back to 0 by 0.01.
                if(velocity < 0.75f && !finished)
                    velocity += 0.01f;
                if(finished && velocity>0)
                    velocity = velocity.StepTowards(0, 0.01f);
                Position.Y -= velocity;
                if(!finished)
                {
                    drawOffset.Y = RNG.NextInt(-1,1);
                    engineOffset = RNG.NextInt(-1,1);
                }
                // The loop walks backwards so RemoveAt skips no entries; a rider that no longer
                // point-casts down onto the lift is dropped and stops being carried.
                for(int i = collidedObjects.Count - 1; i >= 0; --i)
                {
                    if(collidedObjects[i].PointCast(Facing.DOWN, this))
                        collidedObjects[i].Position.Y -= velocity;
                    else
                        collidedObjects.RemoveAt(i);
                }
                if(Position.Y <= targetY + 112)
                {
                    finished = true;
                }
            }

            base.Update(gameTime);
            if(activated || finished)
            {
                // The area spans from 80 above the ceiling to 160 below the start point, widened
                // by 360 on each side; for example, targetY 100 and a start Y of 500 give Y 20 to
                // 660.
                Rectangle source = new Rectangle(collisionBounds.Left, (int)targetY - 80, collisionBounds.Width, (int)(initialPosition.Y - targetY) + 240);
                source.Inflate(360,0);
                if(!source.Intersects(Sandbox.Self.camera.GetCameraBounds()) && !kill)
                {
                    // The replacement starts unactivated at initialPosition and this lift is
                    // killed; the !kill check stops a second copy from spawning before removal.
                    Sandbox.Self.AddObject(new ChainLift(targetY, isBig, initialPosition));
                    kill = true;
                    t = true;
                }
            }
            sound.setPaused(t);
        }

        public override void OnCollide(Object2D otherObject)
        {
            if(otherObject is Hero && (otherObject as Hero).PointCast(Facing.DOWN, this))
                activated = true;
            if(otherObject is DynamicObject && !collidedObjects.Contains(otherObject))
                collidedObjects.Add(otherObject as DynamicObject);
            base.OnCollide(otherObject);
        }
        public override void CalculateCollisionBounds()
        {
            if(isBig)
                collisionBounds = new Rectangle(Position.intX(), Position.intY() + 172, texture.Width, 24);
            else
                collisionBounds = new Rectangle(Position.intX(), Position.intY() + 30, texture.Width, 24);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            if(isBig)
                DrawBigChains(spriteBatch);
            else
                DrawChains(spriteBatch);
        }

        void DrawBigChains(SpriteBatch spriteBatch)
        {
            for(int y = collisionBounds.Top - 186; y > targetY - 32; y -= 32)
            {
                spriteBatch.Draw(chain, new Vector2(Position.X + 141, y), Color.White);
                spriteBatch.Draw(chain, new Vector2(Position.X + 149, y), Color.White);
            } 
        }
        void DrawChains(SpriteBatch spriteBatch) //percebi que seria mais facil desenhar a corrente separadamente então tá aí oq elas fazem na função do lift
        {
            for(int y = collisionBounds.Top - 62; y > targetY - 32; y -= 32)
            {
                spriteBatch.Draw(chain, new Vector2(Position.X + 8, y), Color.White);
                spriteBatch.Draw(chain, new Vector2(Position.X + 92, y), Color.White);
            } 
        }
    }
}
