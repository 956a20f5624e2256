using System;
using System.Collections.Generic;

namespace MelneTia.Engine.Utils
{
    public class StateMachine<T>
    {
        private readonly Dictionary<T, State<T>> states = new Dictionary<T, State<T>>();

        public State<T> CurrentState;

        public void Register(T id, Action onStart, Action onUpdate, Action onEnd)
        {
            states[id] = new State<T> { ID = id, OnStart = onStart, OnUpdate = onUpdate, OnEnd = onEnd };
        }

        public void ChangeState(T id)
        {
            CurrentState.OnEnd?.Invoke();
            CurrentState = states[id];
            CurrentState.OnStart?.Invoke();
        }

        public void Update()
        {
            CurrentState.OnUpdate?.Invoke();
        }
    }
}
