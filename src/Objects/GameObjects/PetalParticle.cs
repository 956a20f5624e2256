/*
 * A petal that sways around its spawn X with two sine waves and tilts by their product. Its fall
 * speed bobs with the tilt. It counts as dead once it is more than 180 px below the camera
 * position.
 */
using System;
using MelneTia.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class PetalParticle : Particle
    {

        public float layer;

        private float _variation1;
        private float _variation2;
        private float _add1;
        private float _add2;

        private float _initialX;

        Vector2 _velovityGrab;

        bool _firstFrame;



        public PetalParticle(Texture2D t, Vector2 p) : base (t,p)
        {
            _initialX = p.X;
            _variation1 = RNG.NextFloat(0,(float) Math.PI);
            _variation2 = RNG.NextFloat(0,(float) Math.PI);
            _add1 = 
                RNG.NextFloat(-0.02f,0.025f);
            _add2 = 
                RNG.NextFloat(-0.025f,0.02f);
        }

        public override void Update()
        {
            // Velocity is captured on the first Update rather than in the constructor, because the
            // generator rescales it after construction.
            if (!_firstFrame)
            {
                _firstFrame = true;
                _velovityGrab = velocity;
            }
            // The phases advance faster the faster the petal falls, with fall speed floored at
            // 0.5.
            _variation1 += _add1 * MathHelper.Max(0.5f,velocity.Y);
            _variation2 += _add2 * MathHelper.Max(0.5f,velocity.Y);

            // X is set absolutely, up to 40 px either side of the spawn X (25 + 15).
            position.X = _initialX + ((float)Math.Sin(_variation1)*25f) + ((float)Math.Sin(_variation2)*15f);
            angle = ((float) Math.Sin(_variation1) * (float) Math.Sin(_variation2))*((float)Math.PI);
            velocity.Y = _velovityGrab.Y + ((float) Math.Sin(angle)*0.37f);

            base.Update();
        }

        public override bool IsKill()
        {
            return position.Y > Sandbox.Self.cameraPosition.Y + 180;
        }

    }
}
