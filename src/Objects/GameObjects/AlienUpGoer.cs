/*
 * An invisible rectangular launcher. A hero who touches it while not already moving upward gets an
 * upward vertical speed of the given size and a sound cue.
 */
using System;
using MelneTia.Engine.Core.Objects;
using Microsoft.Xna.Framework;
using MelneTia.Core;
using MelneTia.Scenes;
using static MelneTia.Core.Animation;
using MelneTia.Engine;

namespace MelneTia.Objects.GameObjects
{
    class AlienUpGoer : Object2D
    {
        private float velocity;
        public AlienUpGoer(Rectangle area, float velocity) :base(null)
        {
            this.collisionBounds = area;
            this.velocity = velocity;
            SoundManager.CreateSound("Mola alien", @"Content/Sound/Level 8/Ato 2/Mola alien.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void CalculateCollisionBounds()
        {

        }

        public override void OnCollide(Object2D otherObject)
        {
            // The Velocity.Y >= 0 test stops the launch and sound from repeating on every update
            // while the hero is still rising through the area. Math.Abs makes a negative argument
            // launch upward too.
            if (otherObject is Hero && (otherObject as Hero).Velocity.Y >= 0)
            {
                (otherObject as Hero).Velocity.Y = -Math.Abs(velocity);
                SoundManager.PlaySceneSoundFX("Mola alien",false);
            }

            base.OnCollide(otherObject);
        }
    }
}
