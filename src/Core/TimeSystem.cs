namespace MelneTia.Core
{
    public static class TimeSystem
    {
        // frames por segundo
        public const int SECOND = 60;
    }
}
