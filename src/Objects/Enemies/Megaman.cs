namespace MelneTia.Objects.Enemies
{
    static class Megaman
    {
        /// <summary>
        /// Indexes of Sandbox's sprite and particle layers
        /// </summary>
        public static class SPRITELAYERS
        {
            public const int OBJECTS_PRE_HERO = 1;
            public const int OBJECTS = 2;
        }
    }
}
