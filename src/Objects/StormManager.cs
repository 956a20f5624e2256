/*
 * Produces a rainstorm: the constructor loads the raindrop texture and starts a looping rain
 * sound. Each update spawns rainIntensity drops in a strip near the camera and spreads them over
 * random particle layers.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects
{
    internal class StormManager : Object2D
    {
        private Texture2D rainDrop;
        private int rainIntensity = 24;
        public StormManager() : base(null)
        {
            rainDrop = Loader.LoadTexture("Particles/raindrop", Loader.ContentGroup.LEVEL);
            ignoresCollision = true;
            SoundManager.CreateSound("rainLoop", "Content/Enemies/bossEagle/Ambience rain.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            SoundManager.PlaySceneSoundFX("rainLoop", false);
            
        }

        public override void Update(GameTime gameTime)
        {
            // The spawn strip starts 200 px left of and above the camera's top-left corner, and is
            // 1840 px wide and 150 px tall.
            Rectangle rainRectangle = new Rectangle(Sandbox.Self.camera.GetCameraBounds().X - 200, Sandbox.Self.camera.GetCameraBounds().Y - 200, 1840, 150);
            for(int i = 0; i < rainIntensity; i++)
            {
                Particle rainParticle = new Particle(rainDrop, RNG.NextVector2(rainRectangle));
                rainParticle.velocity.X = RNG.NextFloat(-12, -8);
                // Y speed mirrors X speed, so drops fall down and to the left at 45 degrees, each
                // axis moving 8 to 12 px per frame.
                rainParticle.velocity.Y = -rainParticle.velocity.X;
                rainParticle.alphaDecay = 0.005f;

                Sandbox.Self.particleLayers[RNG.NextInt(0, 4)].AddSimpleParticle(rainParticle);
            }


            base.Update(gameTime);
        }

    }
}
