/*
 * A vine that unrolls downward when the hero touches its fixed area and then becomes a climbable
 * ladder below that area. Initialize reads whether it already dropped from a stage switch keyed by
 * the object's index in the scene list, so the switch name changes if that list is reordered.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

using Rectangle = Microsoft.Xna.Framework.Rectangle;


namespace MelneTia.Objects.GameObjects
{
    class DropVine : Object2D
    {
        private int dropHeight;
        private int droppedHeight;
        private bool dropped;

        private bool vineCreated;

        private Switch targetSwitch;

        private Texture2D rollTexture;

        public DropVine(int dropHeight, Rectangle area) : base(Loader.LoadTexture("Levels/2/Objects/vine", Loader.ContentGroup.LEVEL))
        {
            this.dropHeight = dropHeight;
            this.collisionBounds = area;
            this.rollTexture = Loader.LoadTexture("Levels/2/Objects/roll", Loader.ContentGroup.LEVEL);
            SoundManager.CreateSound("Cipo caindo", "Content/Sound/Level 2/Cipo caindo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void Initialize()
        {
            targetSwitch = SwitchManager.stage.GetSwitch("DropVine" + Sandbox.Self.objList.IndexOf(this).ToString());
            if (targetSwitch.value)
            {
                this.droppedHeight = this.dropHeight;
                // vineCreated is set here so that Update does not add the same 16-pixel-wide
                // ladder a second time after a later touch sets dropped.
                Sandbox.Self.ladders.Add(new Rectangle(collisionBounds.Center.X - 8, collisionBounds.Bottom, 16, dropHeight));
                vineCreated = true;
            }
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (dropped)
            {
                if (this.droppedHeight < this.dropHeight)
                {
                    // The vine grows 4 pixels per update. The ladder is added on the first update
                    // after the length reaches or passes dropHeight.
                    this.droppedHeight += 4;
                }
                else
                {
                    if (!vineCreated)
                    {
                        Sandbox.Self.ladders.Add(new Rectangle(collisionBounds.Center.X - 8, collisionBounds.Bottom, 16, dropHeight));
                        vineCreated = true;
                    }
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// This is left empty so the area passed to the constructor stays the collision bounds.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is Hero && dropped == false)
            {
                dropped = true;
                SoundManager.PlaySceneSoundFX("Cipo caindo", false);
            }
            base.OnCollide(otherObject);
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            // The vine strip is 8 pixels wide and centred under the area, showing only
            // droppedHeight pixels of its texture. The roll sprite is drawn over its top.
            spriteBatch.Draw(texture, new Rectangle(collisionBounds.Center.X - 4, collisionBounds.Bottom, 8, droppedHeight), new Rectangle(0, 0, 8, droppedHeight), Color.White);
            spriteBatch.Draw(rollTexture, new Vector2(collisionBounds.Center.X - 15, collisionBounds.Bottom - 8), Color.White);
        }
    }
}
