/*
 * A projectile fired by drones. It uses a four-frame looping 20×20 animation and adds Enemy to its
 * ignored types. Each new shot plays the drone-shot sound at 0.45 volume. A cyan point light of
 * scale 128 follows its collision box while lighting is enabled.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Engine.Utils;
using MelneTia.Objects.Projectiles;
using Penumbra;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core;

namespace MelneTia.Objects
{
    class DroneProjectile : AnimatedProjectile, ILightSource
    {
        PointLight light = new PointLight();

        public DroneProjectile(Vector2 velocity)
            : base(Loader.LoadTexture("Enemies/bossAlien/drones/drone_shot"), velocity, 2, new Point(10,10))
        {
            animation.AddAnimationC("default", 20, 20, 4, 6, Animation.LoopType.InfiniteLoop, 0, 0);
            animation.SetAnimation("default", false);

            ignoredTypes.Add(typeof(Enemies.Enemy));

            SoundManager.CreateSound("Drone shot", "Content/Sound/Level 8/Ato 2/Drone shot.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            // The sound plays from the constructor, so every projectile created makes one shot
            // sound.
            SoundManager.PlaySceneSoundFX("Drone shot", false).setVolume(0.45f);
        }

        public override void Update(GameTime gameTime)
        {
            UpdateLight();
            base.Update(gameTime);
        }

        #region IlightSource

        public Light GetLight()
        {
            light.Color = new Color(180, 255, 255);
            light.Intensity = 1f;
            light.SetScale = 128;
            light.Enabled = true;
            light.Position = this.collisionBounds.Center.ToVector2();
            light.ShadowType = MelneTia.Scenes.Sandbox.Self.shadowtype;
            return light;

        }

        public void UpdateLight()
        {
            if (MelneTia.Scenes.Sandbox.Self.EnableLighting == false) return;

            // Only the position is refreshed each frame; colour and scale stay as GetLight set
            // them.
            light.Position = this.collisionBounds.Center.ToVector2();
        }

        #endregion
    }
}
