/*
 * Groups a state ID with callbacks for entering, updating and leaving it.
 */
using System;

namespace MelneTia.Engine.Utils
{
    public struct State<T>
    {
        public T ID;
        public Action OnStart;
        public Action OnUpdate;
        public Action OnEnd;
    }
}
