/*
 * Plays a looping sound, loaded from the current world's sound folder, starting at zero volume.
 * Each frame while the channel is playing, its volume moves 5% of the way toward 1.1 × volume when
 * the camera bounds overlap the area, and toward -0.1 × volume when they do not. This gives smooth
 * fades in and out.
 */
using Microsoft.Xna.Framework;
using MelneTia.Engine.Core.Objects;

namespace MelneTia.Objects
{
    class ContinousSoundSource : Object2D
    {
        FMOD.Channel soundChannel;
        float volume;
        Rectangle area;

        public ContinousSoundSource(Rectangle area, string fileName, float volume) : base(null)
        {
            ignoresCollision = true;
            collidesWithSolid = false;
            this.area = area;
            this.volume = volume;
            // A volume of 0 is treated as full volume, 1.
            if (volume == 0) this.volume = 1;

            SoundManager.CreateSound(fileName, "Content/Sound/Level " + Scenes.Sandbox.Self.currentWorld.ToString() +"/" + fileName + ".ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            soundChannel = SoundManager.PlaySceneSoundFX(fileName, false);
            soundChannel.setVolume(0);
        }

        public override void Update(GameTime gameTime)
        {
            // Volume is only adjusted while the channel still has a handle and is reporting that
            // it is playing.
            if (soundChannel.hasHandle())
            {
                bool isPlaying = false;
                soundChannel.isPlaying(out isPlaying);

                if (isPlaying)
                {
                    float channelVolume = 0;
                    soundChannel.getVolume(out channelVolume);

                    if (Scenes.Sandbox.Self.camera.GetCameraBounds().Intersects(area))
                    {
                        // The target is set beyond the wanted level, because a lerp only
                        // approaches its target. Example with volume 1: from 0 the first frame
                        // gives 0.055, and the fade passes 1 instead of creeping toward it
                        // forever.
                        soundChannel.setVolume(MathHelper.Lerp(channelVolume, 1.1f * volume, 0.05f));
                    }
                    else
                    {
                        soundChannel.setVolume(MathHelper.Lerp(channelVolume, -0.1f * volume, 0.05f));
                    }
                }
            }

            base.Update(gameTime);
        }
    }
}
