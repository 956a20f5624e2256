using System;
using System.Collections.Generic;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Core.Utils
{
    // executa uma ação depois de um número de frames; destroy: o timer acaba junto com a fase em que foi criado
    public class ActionTimer
    {
        private static readonly List<ActionTimer> timers = new List<ActionTimer>();

        private readonly int frames;
        private readonly Action action;
        private readonly bool repeat;
        private readonly bool destroy;
        private readonly object stage;
        private int counter;

        public ActionTimer(int frames, Action action, bool repeat = false, bool destroy = true)
        {
            this.frames = frames;
            this.action = action;
            this.repeat = repeat;
            this.destroy = destroy;
            stage = Sandbox.Self;
            counter = frames;
            timers.Add(this);
        }

        public void EndTimer()
        {
            timers.Remove(this);
        }

        public static void UpdateTimers(GameTime gameTime)
        {
            foreach (ActionTimer timer in timers.ToArray())
            {
                if (!timers.Contains(timer))
                    continue;
                if (timer.destroy && timer.stage != Sandbox.Self)
                {
                    timers.Remove(timer);
                    continue;
                }
                if (--timer.counter > 0)
                    continue;
                if (timer.repeat)
                    timer.counter = timer.frames;
                else
                    timers.Remove(timer);
                timer.action();
            }
        }
    }
}
