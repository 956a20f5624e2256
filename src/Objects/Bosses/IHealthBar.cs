/*
 * Contract for objects showing a health bar: texture, fill ratio and death.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Objects;

namespace MelneTia.Objects.Bosses
{
    interface IHealthBar
    {
        Texture2D LoadHealthBarTexture();
        float GetHealthRatio();
        bool IsDead();
    }
}
