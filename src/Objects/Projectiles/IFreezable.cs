/*
 * Declares a parameterless Freeze call; each implementing type decides what freezing does.
 */
namespace MelneTia.Objects.Projectiles
{
    public interface IFreezable
    {
        void Freeze();
    }
}
