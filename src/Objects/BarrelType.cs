/*
 * Barrel variants; Default is the zero value an unset field takes.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace MelneTia.Objects
{
    enum BarrelType
    {
        Default,
        GreenSnake,
        YellowSnake,
        GoldBarrel,
        IronBarrel, ExplosiveBarrel,
    }
}
