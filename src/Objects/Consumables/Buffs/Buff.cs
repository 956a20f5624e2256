/*
 * Timed effect measured in update calls. Each UpdateBuff lowers duration by one and sets
 * isFinished once it reaches zero or below, and OnBuffEnd is the override point for undoing the
 * effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;

namespace MelneTia.Objects.Consumables.Buffs
{
    class Buff
    {

        protected int duration;
        public bool isFinished = false;

        public Buff(int duration)
        {
            this.duration = duration;
        }

        public virtual void UpdateBuff() //Update
        {
            // A duration of 1 or less finishes on the first update.
            duration--;
            if (duration <= 0)
                isFinished = true;
        }

        public virtual void OnBuffEnd()
        {

        }
    }
}
