/*
 * Contract for objects that react to a boomerang, with per-boomerang damage immunity.
 */
using MelneTia.Objects.Projectiles;

namespace MelneTia.Objects
{
    interface IBoomerangable
    {
        void Interact(BoomerangProjectile boomerang);
        bool GetBoomerangHurtImmunity(BoomerangProjectile boomerang);
    }
}
