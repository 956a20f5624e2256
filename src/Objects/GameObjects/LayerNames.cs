namespace MelneTia.Objects.GameObjects
{
    /// <summary>
    /// Indexes of Sandbox's particle layers
    /// </summary>
    enum LayerNames
    {
        FRONT = 4
    }
}
