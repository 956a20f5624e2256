/*
 * Tracks elapsed stage time in static state: StartTimer resets it, Update adds each frame's
 * elapsed game time while the timer is running and not invalid, and StopTime freezes it for
 * display through GetTimeString.
 */
using System;
using Microsoft.Xna.Framework;

namespace MelneTia.src.Engine
{
    internal static class StageTimeCounter
    {
        /// <summary>
        /// The cap keeps the mm:ss.fff format from ever needing hours.
        /// </summary>
        private static TimeSpan _maximumAllowedTime = TimeSpan.Parse("0:59:59.999");
        private static TimeSpan _stageTime;
        private static bool _timeRunning;
        private static bool _invalid;

        public static void StartTimer(Scenes.Sandbox sandbox)
        {
            // A non-zero checkPoint leaves the previous timer state untouched, so a restart from a
            // checkpoint keeps counting from the earlier total.
            if (sandbox.checkPoint != 0)
            {
                return;
            }

            _stageTime = TimeSpan.FromMilliseconds(0d);
            _timeRunning = true;
            _invalid = false;
        }

        public static void Update(GameTime gameTime)
        {
            if (!_timeRunning)
                return;

            if (_invalid)
                return;

            _stageTime = _stageTime.Add(gameTime.ElapsedGameTime);

            if (_stageTime > _maximumAllowedTime)
            {
                _stageTime = _maximumAllowedTime;
            }
        }

        public static void StopTime()
        {
            _timeRunning = false;
        }

        public static void SetInvalid()
        {
            _invalid = true;
        }

        public static string GetTimeString(float fraction)
        {
            // Scales the current total; for example, a fraction of 0.5 on 90 seconds formats as
            // 00:45.000.
            var ts = TimeSpan.FromMilliseconds(_stageTime.TotalMilliseconds * fraction);
            return GetTimeString(ts);
        }

        public static string GetTimeString(TimeSpan? timeSpan = null)
        {
            if (_invalid)
            {
                // Invalid time shows dashes whatever argument is passed.
                return "--:--.---";
            }

            if (timeSpan == null)
            {
                timeSpan = _stageTime;
            }

            if (timeSpan == null)
            {
                timeSpan = _maximumAllowedTime;
            }

            return timeSpan.Value.ToString("mm\\:ss\\.fff");
        }
    }
}
