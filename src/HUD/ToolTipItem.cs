/*
 * Base tooltip piece: GetWidth returns 0 unless a subclass overrides it, and pc holds the width
 * for subclasses.
 */
using System.Drawing.Text;

namespace MelneTia.HUD
{
    public class ToolTipItem
    {
        protected int pc;

        public virtual int GetWidth()
        {
            return 0;
        }
    }
}
