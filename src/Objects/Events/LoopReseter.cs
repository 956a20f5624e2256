/*
 * While a named switch is on, every five seconds of game time this reads the base music channel's
 * position in milliseconds. If that position lies strictly inside the ten seconds after startTime,
 * it sets the music loop point to loop minus one. With oneTime set, it stops after the first
 * match.
 */
using MelneTia.Engine.Music;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.Events
{
    class LoopReseter : Object2D
    {
        private bool triggered;
        private bool oneTime;

        private Switch switchy;
        private int loop;
        private int startTime;
        /// <summary>
        /// Milliseconds of game time gathered since the last position check.
        /// </summary>
        private double intervall;

        public LoopReseter(string targetSwitch, int loop, int startTime, bool oneTime)
            : base(null)
        {
            switchy = SwitchManager.local.GetSwitch(targetSwitch);
            this.loop = loop;
            this.startTime = startTime;
            this.oneTime = oneTime;
        }

        public override void Update(GameTime gameTime)
        {
            if (switchy.value && !triggered)
            {
                intervall += gameTime.ElapsedGameTime.TotalMilliseconds;
                if (intervall >= 5000)
                {
                    intervall = 0;

                    uint time = 0;
                    MusicManager.Self.musicBaseChannel.getPosition(out time, FMOD.TIMEUNIT.MS);

                    // Both bounds are exclusive. For example, startTime 30000 matches positions
                    // 30001 to 39999.
                    if (startTime < time && time < (startTime + 10 * 1000))
                    {
                        MusicManager.Self.SetLoopPoint(loop - 1);
                        if (oneTime)
                        {
                            triggered = true;
                        }
                    }
                }
                // Runs only while the switch is on and not yet triggered.
                base.Update(gameTime);
            }
        }
    }
}
