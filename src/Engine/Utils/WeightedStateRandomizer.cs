using System.Collections.Generic;

namespace MelneTia.Engine.Utils
{
    // sorteia estados por peso; o sorteado volta a zero e todos crescem pelo seu incremento
    public class WeightedStateRandomizer<T>
    {
        private readonly List<T> states = new List<T>();
        private readonly List<int> weights = new List<int>();
        private readonly List<int> increments = new List<int>();

        public void Register(T state, int weight, int increment)
        {
            states.Add(state);
            weights.Add(weight);
            increments.Add(increment);
        }

        public T GetNextState()
        {
            int total = 0;
            for (int i = 0; i < weights.Count; i++)
                total += weights[i];
            int chosen = 0;
            if (total > 0)
            {
                int roll = RNG.NextInt(0, total);
                while (roll >= weights[chosen])
                    roll -= weights[chosen++];
            }
            weights[chosen] = 0;
            for (int i = 0; i < weights.Count; i++)
                weights[i] += increments[i];
            return states[chosen];
        }
    }
}
