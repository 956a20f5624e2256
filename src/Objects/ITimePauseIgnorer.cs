/*
 * Contract for objects given their own update call while time is paused.
 */
using Microsoft.Xna.Framework;

namespace MelneTia.Objects
{
    interface ITimePauseIgnorer
    {
        void TimePausedUpdate(GameTime gameTime);
    }
}
