/*
 * Turns a list of times into a loop span: the first is the start, the last is the end, and every
 * later time, the end included, becomes a break point.
 */
namespace MelneTia.Engine.Music
{
    class IdleLoopArea
    {
        public uint start;
        public uint end;
        public uint[] breakPoints;

        public IdleLoopArea(int index, params uint[] times)
        {
            start = times[0];
            end = times[times.Length-1];
            breakPoints = new uint[times.Length-1];
            for (int i = 1; i < times.Length; i++)
            {
                breakPoints[i-1] = times[i];
            }
        }
    }
}
