/*
 * Samples the hero's Y every 132 updates. When Y has grown by more than 300 since the previous
 * sample, it opens a 250-update window in which the event is playable. The public static HeroFell
 * opens the same window directly.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Scenes;

namespace MelneTia.Engine.Music.ScriptedEvents
{
    class CaindoDeBemAltoEvent : ScriptedEvent
    {

        public static int counterCanPlay;
        public static int counterVerify;
        /// <summary>
        /// These fields are static, so the sampled Y and both counters are shared by every
        /// instance.
        /// </summary>
        public static float heroYPos;

        bool firstPosFix = false;

        public CaindoDeBemAltoEvent(Hero hero, string eventName, int world, int act, string[] HarmonyID, int eventcount = 1) : base(hero, eventName, world, act, HarmonyID, eventcount, 0)
        {
            counterCanPlay = 0;
        }

        public static void HeroFell()
        {
            counterCanPlay = 250;
        }

        public override void Update(GameTime gameTime)
        {
            // The post-increment means the test sees the old value, so the body runs on the 132nd
            // call after each reset to 0.
            if (counterVerify++ > 130)
            {
                counterVerify = 0;

                float pos = hero.Position.Y;

                // firstPosFix skips the first sample, which has nothing to compare against.
                // Example: samples of 400 then 750 give 400 - 750 = -350, which is below -300.
                if (firstPosFix && (heroYPos - pos) < -300)
                {
                    HeroFell();
                }

                heroYPos = pos;

                firstPosFix = true;
            }

            if (counterCanPlay > 0)
            {
                counterCanPlay--;
            }

            canBePlayed = (counterCanPlay > 0);
        }
    }
}
