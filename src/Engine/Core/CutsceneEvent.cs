/*
 * Wraps an action on the cutscene clock, run once or repeated over a time window.
 */
using System;

namespace MelneTia.Engine.Core
{
    class CutsceneEvent
    {
        public bool finished = false;

        Action _action = null;
        bool _once = false;
        int _initialTime;
        int _finalTime;

        public CutsceneEvent(Action action, int initialTime, int finalTime)
        {
            // A final time of -1 marks a one-shot event; _once is fixed here, so a later
            // SetFinalTime does not make it repeat.
            if (finalTime == -1) _once = true;
            _action = action;
            _initialTime = initialTime;
            _finalTime = finalTime;
        }

        public CutsceneEvent(Action action, int actionTime)
            : this(action, actionTime, -1)
        { }

        public void SetFinalTime(int time)
        {
            _finalTime = time;
        }

        public void Update(TimeSpan cutsceneTime)
        {
            // A windowed event is marked finished on the first update past _finalTime, but its
            // action still runs in that same update; Update never checks finished itself.
            if (!_once && cutsceneTime.TotalMilliseconds > _finalTime)
                finished = true;
            if (cutsceneTime.TotalMilliseconds > _initialTime)
            {
                _action();
                if (_once)
                    finished = true;
            }
        }
    }
}
