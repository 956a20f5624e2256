namespace MelneTia.Objects.Enemies
{
    /// <summary>
    /// Flies and dives like the eagle, with its own sprite
    /// </summary>
    class Vulture : Eagle
    {
        public Vulture(bool tornadoEnemy = false) : base(tornadoEnemy)
        {
            animation.spriteSheet = Loader.LoadTexture("Enemies/vulture", Loader.ContentGroup.LEVEL);
        }
    }
}
