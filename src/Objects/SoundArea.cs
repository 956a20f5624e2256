/*
 * Starts a scene sound at zero volume, and each update sets its volume according to whether the
 * camera view overlaps a fixed rectangle.
 */
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects
{
    class SoundArea : Object2D
    {

        FMOD.Channel _channel;
        float _maxVolume;
        Rectangle _area;

        public SoundArea(Rectangle area, string soundName, float maxVolume) : base(null)
        {
            _area = area;
            // A maxVolume of zero is treated as 1.
            if(maxVolume == 0) { maxVolume = 1; }

            _maxVolume = maxVolume;

            SoundManager.CreateSceneFX(soundName);
            _channel = SoundManager.PlaySceneSoundFX(soundName, false);
            _channel.setVolume(0);
            collidesWithSolid = false;
        }

        public override void Update(GameTime gameTime)
        {
            // Intersects is true for any overlap, so a view that shows only part of the area still
            // counts as inside.
            if(Sandbox.Self.camera.GetCameraBounds().Intersects(_area))
            {
                float vol = 0;
                _channel.getVolume(out vol);
                vol = vol.StepTowards(_maxVolume, 0.1f);
                _channel.setVolume(vol);

                _channel.setVolume(1);
            }
            else
            {
                float vol = 0;
                _channel.getVolume(out vol);
                vol = vol.StepTowards(0, 0.1f);
                _channel.setVolume(vol);

                _channel.setVolume(0);
            }

            base.Update(gameTime);
        }
    }
}
