/*
 * Moves a solid door between its starting position and dropHeight units below it, driven by a set
 * of switches. It falls with a bounce over 90 updates whenever any listed switch is off, and rises
 * back over 120 updates once all of them are on. fallTimer and riseTimer each time one movement
 * and reset the other; a sound plays at the start of each movement when the door is on screen, and
 * the door crushes vertically only while falling. It casts a shadow through a Penumbra hull that
 * follows its collision bounds.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects
{
    class DropDoor : Object2D, IShadowCaster
    {
        int fallTimer = 0;
        int riseTimer = 0;
        int dropHeight = 0;
        bool falling = false;
        List<Switch> switchList;
        Vector2 initialPosition;

        Penumbra.Hull hull;

        public DropDoor(string activatingSwitches, int dropHeight, Vector2 initialPosition, bool altVersion)
            : base(Loader.LoadTexture("Objects/pyr_door" + (altVersion ? "2" : ""), Loader.ContentGroup.LEVEL))
        {
            // Built from one string of switch names; with an empty list the door never falls.
            switchList = SwitchManager.local.GetSwitches(activatingSwitches);
            Position = this.initialPosition = initialPosition;
            this.dropHeight = dropHeight;

            isSolid = true;
            collidesWithSolid = false;
            setOrigin(0, 0);

            SoundManager.CreateSound("Porta interna piramide", "Content/Sound/Level 4/Porta interna piramide.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Recomputed every update: any switch that is off makes the door fall, so with two
            // switches, one on and one off, it falls.
            falling = false;

            foreach (Switch sw in switchList)
            {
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

                // fallTimer is zero only on the first update of a fall, so the sound plays once
                // per fall.
                if (fallTimer == 0 && onScreen)
                {
                    SoundManager.PlaySceneSoundFX("Porta interna piramide", false).setVolume(0.8f);
                }

                fallTimer++;
                if (fallTimer > 0 && fallTimer <= 90)
                {
                    this.Position.Y = initialPosition.Y + (float)Tween.BounceEaseOut(fallTimer, 0, dropHeight, 90);
                }
            }
            else
            {
                // riseTimer stops advancing after 121, leaving the door at its starting position;
                // the tween is subtracted from the lowered position, so the door moves from
                // dropHeight below back up.
                if (riseTimer <= 120)
                {
                    fallTimer = 0;

                    if (riseTimer == 0 && onScreen)
                    {
                        SoundManager.PlaySceneSoundFX("Porta interna piramide", false).setVolume(0.8f);
                    }

                    riseTimer++;

                    Position.Y = initialPosition.Y + dropHeight - (float)Tween.CubicEaseOut(riseTimer, 0, dropHeight, 120);
                }
            }

            crushesVertically = falling;
            UpdateShadowCaster();
        }

        public Penumbra.Hull GetShadowHull()
        {
            // Creates the hull that UpdateShadowCaster later moves; with lighting enabled, this
            // must run before the first Update.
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
