/*
 * Moves a solid floor section down by dropHeight when any listed switch is off, and back up when
 * all of them are on. The drop uses a bounce tween over 90 updates and the return a cubic ease
 * over 120 updates, and each timer resets the other. A Penumbra shadow hull follows its collision
 * bounds; GetShadowHull must create it before UpdateShadowCaster runs with lighting enabled.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects
{
    class TrapFloor : Object2D, IShadowCaster
    {
        int fallTimer = 0;
        int riseTimer = 0;
        int dropHeight = 0;
        bool falling = false;
        List<Switch> switchList;
        Vector2 initialPosition;

        Penumbra.Hull hull;

        public TrapFloor(string activatingSwitches, int dropHeight, Vector2 initialPosition, bool altVersion)
            : base(Loader.LoadTexture("Objects/pyr_floor" + (altVersion ? "2" : ""), Loader.ContentGroup.LEVEL))
        {
            switchList = SwitchManager.local.GetSwitches(activatingSwitches);
            Position = this.initialPosition = initialPosition;
            this.dropHeight = dropHeight;

            isSolid = true;
            collidesWithSolid = false;
            setOrigin(0, 0);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            falling = false;

            foreach (Switch sw in switchList)
            {
                // One switch off is enough; with no switches the floor stays up.
                if (!sw.value)
                {
                    falling = true;
                    break;
                }
            }

            // falling mechanism
            if (falling)
            {
                riseTimer = 0;

                fallTimer++;
                // fallTimer keeps counting after 90, but the floor stays at the final tween
                // position.
                if (fallTimer > 0 && fallTimer <= 90)
                {
                    this.Position.Y = initialPosition.Y + (float)Tween.BounceEaseOut(fallTimer, 0, dropHeight, 90);
                }
            }
            else
            {
                // The rise starts from the fully lowered position and stops once riseTimer passes
                // 120, with the floor back at its start.
                if (riseTimer <= 120)
                {
                    fallTimer = 0;

                    riseTimer++;

                    Position.Y = initialPosition.Y + dropHeight - (float)Tween.CubicEaseOut(riseTimer, 0, dropHeight, 120);
                }
            }

            UpdateShadowCaster();
        }

        public Penumbra.Hull GetShadowHull()
        {
            hull = Penumbra.Hull.CreateRectangle(new Vector2(collisionBounds.Width, collisionBounds.Height));
            hull.Position = collisionBounds.Center.ToVector2();
            hull.Scale = new Vector2(collisionBounds.Width, collisionBounds.Height);

            return hull;
        }

        public void UpdateShadowCaster()
        {
            if (!Scenes.Sandbox.Self.EnableLighting)
                return;

            hull.Position = collisionBounds.Center.ToVector2();
            hull.Scale = new Vector2(collisionBounds.Width, collisionBounds.Height);
        }
    }
}
