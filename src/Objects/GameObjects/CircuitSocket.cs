/*
 * A slot that, once a CircuitPath marks it connected, locks any CircuitBlock whose circuit cell
 * centre is within 2 pixels of its own centre, and sets its target switch if one was named.
 * Initialize caches the block list that Update reads; CircuitBlock.OnDestroy runs it again.
 */
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects
{
    class CircuitSocket : Object2D
    {
        List<CircuitBlock> blocks;
        public bool connected;

        float counter;

        Switch targetSwitch;

        public CircuitSocket(Rectangle area, string targetSwitch) : base(Loader.LoadTexture("Objects/pyr_slot_" + (Sandbox.Self.currentStage - 1), Loader.ContentGroup.LEVEL))
        {
            setOrigin(0, 0);

            collisionBounds = area;
            collidesWithSolid = false;
            setOrigin(0, 0);
            spriteLayer = 1;

            // A null or empty name leaves targetSwitch null, and Update then locks blocks without
            // setting any switch.
            if (!string.IsNullOrEmpty(targetSwitch))
            {
                this.targetSwitch = SwitchManager.local.GetSwitch(targetSwitch);
            }
        }

        public override void Initialize()
        {
            blocks = Sandbox.Self.GetObjects<CircuitBlock>();
        }

        public override void CalculateCollisionBounds()
        {

        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            counter += 0.1f;

            // Alpha swings between 0 and 1; counter grows 0.1 per update, so one cycle takes about
            // 63 updates (2π / 0.1).
            this.alpha = 0.5f + (float)Math.Sin(counter) * 0.5f;

            if (connected)
            {
                foreach (var item in blocks)
                {
                    // Runs on every update the block stays aligned, so Lock and the switch are
                    // applied again each time.
                    if (Vector2.Distance(item.circuitBounds.Center.ToVector2(), this.collisionBounds.Center.ToVector2()) < 2f)
                    {
                        item.Lock(collisionBounds.Center.X);

                        if (targetSwitch != null)
                        {
                            targetSwitch.value = true;
                        }
                    }
                }
            }

            base.Update(gameTime);
        }

        public override void OnCollide(Object2D otherObject)
        {
            base.OnCollide(otherObject);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, Position, new Rectangle(0, 0, 32, 32), Color.White);
            spriteBatch.Draw(texture, Position, new Rectangle(0, 32, 32, 32), Color.White * this.alpha);
        }
    }
}
