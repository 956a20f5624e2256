namespace MelneTia.Core
{
    public static class ObjectFramework
    {
        public const int TILESIZE = 16;
    }
}
