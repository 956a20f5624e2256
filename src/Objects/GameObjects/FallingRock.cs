/*
 * A solid, crushing rock that waits _fallHeight pixels above its spot and drops once triggered. It
 * shakes the camera while falling and again on landing, and can respawn to fall again. Its texture
 * is chosen from the area's width and height. All rocks share one earthquake sound channel: the
 * first rock to update each frame plays it at full volume if any unfinished rock is on screen, and
 * mutes it otherwise. PostUpdate clears that once-per-frame flag. Touching a LavaArea cuts the
 * fall speed to a quarter and stops the wobble.
 */
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using MelneTia.Objects.Enemies;
using Microsoft.Xna.Framework.Input;
using MelneTia.Core;

namespace MelneTia.Objects.GameObjects
{
    class FallingRock : DynamicObject
    {
        public bool FinishedFalling = false;

        int _dropOffset = 0;
        bool _triggered = false;

        Vector2 _targetPos;
        Vector2 _drawPos = Vector2.Zero;

        float _counter = 0;
        float _fallSpeed;

        bool _reachedLava;

        Vector2 _initialPos;
        float _dropOffsetSeconds;

        int _fallHeight;
        float _initialFallSpeed;
        bool _respawn;

        /// <summary>
        /// Shared by every rock. Filled by the first Initialize and cleared by Terminate, so
        /// ControlSoundVolume depends on Initialize having run first.
        /// </summary>
        static List<FallingRock> _fallingRocks;

        /// <summary>
        /// A single channel shared by all rocks. StartFall and ControlSoundVolume replace it with a
        /// fresh muted instance.
        /// </summary>
        static FMOD.Channel earthquakeChannel;

        public FallingRock(Vector2 pos, Rectangle area, float dropOffsetSeconds, float fallSpeed = 1, int fallHeight = 440, bool respawn = false)
            : base(null)
        {
            texture = Loader.LoadTexture("Objects/CaveRocks/rock_" + area.Width + "_" + area.Height, Loader.ContentGroup.LEVEL);
            _initialPos = _targetPos = Position = pos;

            _fallHeight = fallHeight;
            // A height of 0 falls back to the same 440 default.
            if (_fallHeight == 0) _fallHeight = 440;

            _dropOffsetSeconds = dropOffsetSeconds;
            _initialFallSpeed = _fallSpeed = fallSpeed;

            setOrigin(0, 0);

            crushesVertically = true;
            isSolid = true;
            collidesWithSolid = false;

            ApplyGravity = false;

            _respawn = respawn;

            SoundManager.CreateSound("Pedra caindo 1", "Content/Sound/Level 3/Pedra caindo 1.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Pedra caindo 2", "Content/Sound/Level 3/Pedra caindo 2.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Pedra caindo 3", "Content/Sound/Level 3/Pedra caindo 3.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Pedra caindo 4", "Content/Sound/Level 3/Pedra caindo 4.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Pedra caindo 5", "Content/Sound/Level 3/Pedra caindo 5.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Pedra caindo 6", "Content/Sound/Level 3/Pedra caindo 6.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Pedra caindo 7", "Content/Sound/Level 3/Pedra caindo 7.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            SoundManager.CreateSound("Terremoto", "Content/Sound/Level 3/Terremoto.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            spriteLayer = 1;

            // The rock starts already raised above its target, but it stays still until Trigger
            // sets _triggered.
            StartFall();
        }

        public override void Initialize()
        {
            if (_fallingRocks == null)
            {
                _fallingRocks = Scenes.Sandbox.Self.GetObjects<FallingRock>();
            }
            base.Initialize();
        }

        private void StartFall()
        {
            _fallSpeed = _initialFallSpeed;
            Position = _initialPos;

            // A random phase, up to about 2π, keeps rocks from wobbling in step.
            _counter = RNG.NextFloat(0, 6.28f);
            Position.Y -= _fallHeight;

            // Converts seconds to frames at 60 per second. For example, 0.5 gives 30 frames of
            // delay after triggering.
            _dropOffset = (int)(_dropOffsetSeconds * 60);

            _reachedLava = false;
            earthquakeChannel = SoundManager.PlaySceneSoundFX("Terremoto", false);
            earthquakeChannel.setVolume(0);

        }

        ~FallingRock()
        {
            if (earthquakeChannel.hasHandle())
            {
                earthquakeChannel.stop();
                earthquakeChannel.clearHandle();
            }
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX() + 4, Position.intY(), texture.Width - 8, texture.Height - 8);
        }

        public override void Update(GameTime gameTime)
        {
            ControlSoundVolume();

            if (_triggered)
            {
                // The phase advances 0.7 per frame. Update turns it into a horizontal jitter of at
                // most 0.25 pixels.
                if (!_reachedLava) _counter += 0.7f;

                if (_dropOffset > 0)
                {
                    _dropOffset--;
                }
                else if (Position.Y < _targetPos.Y)
                {
                    // Falls _fallSpeed pixels per frame. With the defaults of 440 and 1, the fall
                    // takes 440 frames. A speed that overshoots is snapped back to the target
                    // below.
                    Position.Y += _fallSpeed;
                    if (!_reachedLava)
                        Sandbox.Self.cameraManager.ShakeCamera(5, 0.5f,false,false);
                }
                else
                {
                    // The landing sound and the bigger shake play only on screen. A non-respawning
                    // rock plays them once, because FinishedFalling is then set. A respawning rock
                    // plays them on every landing.
                    if (onScreen && !FinishedFalling)
                    {
                        SoundManager.PlaySceneSoundFX("Pedra caindo " + RNG.NextInt(1, 8), false).setVolume(0.85f);
                        Sandbox.Self.cameraManager.ShakeCamera(5, 3f,false,false);
                    }

                    Position.Y = _targetPos.Y;
                    _counter = 0;
                    if (!_respawn)
                    {
                        FinishedFalling = true;
                    }
                    else
                    {
                        StartFall();
                    }
                }

                // drawOffset holds the absolute draw position, including the jitter. Draw uses it
                // instead of Position.
                drawOffset.Y = Position.Y;
                drawOffset.X = Position.X + (float)Math.Sin(_counter) * 0.25f;
            }

            base.Update(gameTime);
        }

        private static void ControlSoundVolume()
        {
            // Only the first rock updated in a frame runs the check. The flag is cleared in
            // PostUpdate.
            if(ControledVolumeThisFrame)
                return;

            int count = _fallingRocks.Count;
            bool falling = false;
            for (int i = 0; i < count; i++)
            {
                FallingRock r = _fallingRocks[i];
                // One unfinished rock on screen is enough to turn the rumble on.
                if (!r.FinishedFalling && r.onScreen)
                {
                    falling = true;
                    break;
                }
            }

            // If the sound has ended, it is restarted muted so the volume below has a live channel
            // to act on.
            if (SoundManager.ChannellStopped(earthquakeChannel))
            {
                earthquakeChannel = SoundManager.PlaySceneSoundFX("Terremoto", false);
                earthquakeChannel.setVolume(0);
            }

            if (earthquakeChannel.hasHandle())
                earthquakeChannel.setVolume(falling ? 1 : 0);
            else
            {
                earthquakeChannel = SoundManager.PlaySceneSoundFX("Terremoto", false);
                earthquakeChannel.setVolume(falling ? 1 : 0);
            }

            ControledVolumeThisFrame = true;
        }

        private static bool ControledVolumeThisFrame = false;
        public override void PostUpdate()
        {
            ControledVolumeThisFrame = false;
            base.PostUpdate();
        }

        public override void Trigger()
        {
            base.Trigger();
            _triggered = true;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, drawOffset, Color.White);
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (!_reachedLava && otherObject is LavaArea)
            {
                _reachedLava = true;
                // For example, a speed of 4 drops to 1 for the rest of this fall. StartFall
                // restores the initial speed.
                _fallSpeed /= 4;
            }

            base.OnCollide(otherObject);
        }

        /// <summary>
        /// Clears the shared list so the next scene's first Initialize gathers its own rocks.
        /// </summary>
        public static void Terminate()
        {
            _fallingRocks = null;
        }
    }
}
