namespace MelneTia.Objects
{
    /// <summary>
    /// Indexes of Sandbox's particle layers
    /// </summary>
    enum ParticleLayer
    {
        TopParticles = 4
    }
}
