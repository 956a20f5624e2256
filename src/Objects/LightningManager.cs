/*
 * Queues lightning strikes and spawns them later, counting delays in calls to Update. The summon
 * methods add LightiningDefinition entries to a pending list. Each Update lowers every entry's
 * delay and, when it runs out, removes the entry and adds a SorcererLightning to Sandbox.Self.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using MelneTia.Scenes;
using MelneTia.Objects;

namespace MelneTia.Objects
{
    public class LightningManager
    {
        /// <summary>
        /// Strikes still counting down; entries are removed here once they spawn.
        /// </summary>
        private List<LightiningDefinition> _soonToBeLightnings = new List<LightiningDefinition>();


        /// <summary>
        /// Create sorcerer lightnings at random places along the bottom of the area, one after another.
        /// </summary>
        public void SummonRandomLightnings(Rectangle area,int count, int delay)
        {
            for(int i = 0; i < count; i++)
            {
                LightiningDefinition ld = new LightiningDefinition();
                ld.Position = new Vector2(RNG.NextInt(area.X, area.X + area.Width), area.Bottom);
                // Staggers the strikes: with delay 10 and count 3, they fire after 10, 20 and 30
                // Updates.
                ld.Delay = (i + 1) * delay;

                _soonToBeLightnings.Add(ld);
            }
        }

        /// <summary>
        /// Create lightining at specified position
        /// </summary>
        /// <param name="position"></param>
        public void SummonLightining(Vector2 position, int delay)
        {
            LightiningDefinition ld = new LightiningDefinition();
            ld.Position = position;
            ld.Delay = delay;

            _soonToBeLightnings.Add(ld);
        }

        /// <summary>
        /// Create lightining at specified horizontal position, at the bottom of the area
        /// </summary>
        public void SummonLightining(float positionX, Rectangle area, int delay)
        {
            LightiningDefinition ld = new LightiningDefinition();
            ld.Position = new Vector2(positionX, area.Bottom);
            ld.Delay = delay;

            _soonToBeLightnings.Add(ld);
        }

        public void Update()
        {
            for(int i = 0; i < _soonToBeLightnings.Count; i++)
            {
                LightiningDefinition l = _soonToBeLightnings[i];
                // Decrements before comparing, so a delay of 1, 0 or less fires on the very next
                // Update.
                if(--l.Delay <= 0)
                {
                    _soonToBeLightnings.RemoveAt(i);
                    // Steps back so the entry that shifts into slot i after RemoveAt is still
                    // checked this pass.
                    i--;

                    var sl = new SorcererLightning(l.Position, true);
                    Sandbox.Self.AddObject(sl);
                }
            }
        }
    }


    public class LightiningDefinition
    {
        public Vector2 Position;
        /// <summary>
        /// Updates left before the strike spawns; lowered in place by Update.
        /// </summary>
        public int Delay;
    }
}
