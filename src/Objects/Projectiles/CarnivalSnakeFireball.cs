/*
 * Builds SnakeFireball projectiles with a random look. A roll of 0 gives the default texture, 1
 * the electric sheet (which makes hits deal shock damage), 2 the blue fireball, and any other
 * value the green fire.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.Projectiles
{
	internal class CarnivalSnakeFireball
	{
        /// <summary>
        /// Passes the rolled value out through type so the caller can tell which variant was made;
        /// the other overload rolls the same way without it.
        /// </summary>
        public static SnakeFireball Sort(Vector2 velocity, int damage, out int type)
        {
            int t = RNG.NextInt(0, 4);
            type = t;

            if (t == 0)
            {
                return new SnakeFireball(velocity, damage);
            }

            else if (t == 1)
            {
                return new SnakeFireball(velocity, damage, "Particles/eletricball-sheet");
            }

            else if (t == 2) 
            {
                return new SnakeFireball(velocity, damage, "Particles/fireball-blue");
            }

            return new SnakeFireball(velocity, damage, "Enemies/bossSnake/greenFire");
        }

        public static SnakeFireball Sort(Vector2 velocity, int damage)
	    {
	        int t = RNG.NextInt(0, 4);

	        if (t == 0)
	        {
	            return new SnakeFireball(velocity, damage);
	        }

	        else if (t == 1)
	        {
	            return new SnakeFireball(velocity, damage, "Particles/eletricball-sheet");
	        }

	        else if (t == 2) 
	        {
	            return new SnakeFireball(velocity, damage, "Particles/fireball-blue");
	        }

            return new SnakeFireball(velocity, damage, "Enemies/bossSnake/greenFire");
        }
    }
}
