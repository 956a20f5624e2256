using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace MelneTia
{
    class GameAnalytics
    {
        public static void Start()
        {
            return;
        }

    }
}
