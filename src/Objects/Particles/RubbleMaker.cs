/*
 * Generator for falling rubble that emits only while its area overlaps the camera view and the
 * camera is shaking. Each particle starts with a random angle and a small X speed, falls at half
 * gravity, and is removed once below the camera's bottom edge.
 */
using System.Collections.Generic;
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Particles
{
    internal class RubbleMaker : AreaParticleGenerator<RubbleParticle>
    {
        public RubbleMaker(Rectangle area):
            base(area, loadTextures())
        {
            initialAlpha = Vector2.One;
            initialAngle = new Vector2(0, 360);
            initialXSpeed = new Vector2(-.45f, .45f);
            initialYSpeed = Vector2.Zero;
            particleLayer = 1;
            // The interval shrinks as the area widens: width 1200 gives 90 and width 2400 gives
            // 45. This is integer division, so a zero width throws and widths above 108000 give 0.
            spawnInterval = 108000 / area.Width;
            particlesPerCycle = 1;
            followCamera = false;
            collidesWithSolid = false;
            ignoresCollision = true;
        }

        private static List<Texture2D> loadTextures()
        {
            List<Texture2D> texturesList = new List<Texture2D>();

            for (int i = 1; i <= 4; i++)
                texturesList.Add(Loader.LoadTexture("Particles/rubble" + i));

            return texturesList;
        }

        public override void GenerateParticle(Vector2 generationPosition)
        {
            if(particleArea.InterceptWidth(Sandbox.Self.camera.GetCameraBounds()) && Sandbox.Self.cameraManager.isShaking)
                base.GenerateParticle(generationPosition);
        }
    }

    internal class RubbleParticle : Particle
    {
        public RubbleParticle(Texture2D texture, Vector2 position)
            : base(texture, position)
        {
        }

        public override void Update()
        {
            velocity += Physics.gravity / 2f;
            // X speed loses 5% each update, so 0.45 drops to about 0.27 after ten updates.
            velocity.X *= .95f;

            base.Update();
        }

        public override bool IsKill()
        {
            return position.Y > Sandbox.Self.camera.GetCameraBounds().Bottom;
        }
    }
}
