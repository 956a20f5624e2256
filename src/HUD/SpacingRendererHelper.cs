/*
 * A ToolTipItem with no drawing of its own that reports, through GetWidth, exactly the width
 * passed to its constructor, giving a blank gap of that size.
 */
using BmFont;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Core;
using static MelneTia.Core.Controller;

namespace MelneTia.HUD
{
    public class SpacingRenderingHelper : ToolTipItem
    {
        int width;
        public SpacingRenderingHelper(int width)
            : base()
        {
            this.width = width;
        }
        public override int GetWidth()
        {
            return width;
        }
    }
}
