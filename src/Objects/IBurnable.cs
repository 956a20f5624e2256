/*
 * Contract for objects a fireball can burn, with per-fireball damage immunity.
 */
using MelneTia.Objects.Projectiles;

namespace MelneTia.Objects
{
    interface IBurnable
    {
        void Burn(HeroFireball fireball);
        bool GetBurnHurtImmunity(HeroFireball fireball);
    }
}
