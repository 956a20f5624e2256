/*
 * Draws a boss health bar at the bottom-left of the screen with the boss's name texture above it,
 * and removes itself from the sandbox HUD once the boss reports death. Each Update moves a
 * trailing ratio toward the live health ratio. Draw puts the trailing fill in dark red under the
 * live fill, so recent damage shows as a shrinking dark segment.
 */
using System.Collections.Generic;
using MelneTia.Core;
using MelneTia.Objects.Bosses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MelneTia.HUD
{
    class BossHealthBar:HudPart
    {
        public Vector2 Offset = Vector2.Zero;
        public int Offset2 = 0;

        private Color _secondaryColor = new Color(60, 0, 0);

        private Texture2D _bg;
        private Texture2D _fill;
        private Texture2D _border;
        private Texture2D _name;

        /// <summary>
        /// Each layer's colour is scaled by alphaControl minus a per-layer constant. As this value
        /// drops from 3, the live fill reaches zero first (at 1), then the trailing fill (0.7),
        /// then the background and border (0.5), and the name last.
        /// </summary>
        public float alphaControl;//3f
        private float _secondRatio;

        private int _heightOffset;

        private IHealthBar boss;

        public BossHealthBar(IHealthBar boss)
        {
            this.boss = boss;
            _bg = Loader.LoadTexture("Hud/HealthBar/HP_bg", Loader.ContentGroup.LEVEL);
            _fill = Loader.LoadTexture("Hud/HealthBar/HP_fill", Loader.ContentGroup.LEVEL);
            _border = Loader.LoadTexture("Hud/HealthBar/HP_border", Loader.ContentGroup.LEVEL);
            _name = boss.LoadHealthBarTexture();

            _secondRatio = boss.GetHealthRatio();
            // A 40-pixel-tall name texture is drawn at y 316, so its bottom edge always lands at y
            // 356.
            _heightOffset = 356 - _name.Height;

            alphaControl = 3f;
        }

        public override void Update()
        {
            if (boss.IsDead()) Scenes.Sandbox.Self.hud.hudParts.Remove(this);
            _secondRatio = _secondRatio.StepTowards(boss.GetHealthRatio(), 0.001f);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (HeroGame.HideHUD) return;

            spriteBatch.Draw(_bg, new Vector2(40 + Offset2, HeroGame.SCREENSIZE.Y - 26), Color.White * (alphaControl - 0.5f));
            
            // The source rectangle is cut to the same width as the destination, so the fill is
            // cropped rather than squeezed: a 200-pixel fill at ratio 0.25 shows only its left 50
            // pixels.
            spriteBatch.Draw(_fill, new Rectangle(40 + (int)(Offset2), HeroGame.SCREENSIZE.Y - 26, (int)(_fill.Width * _secondRatio), _fill.Height), new Rectangle(0, 0, (int)(_fill.Width * _secondRatio), _fill.Height), _secondaryColor * (alphaControl - 0.7f));
            spriteBatch.Draw(_fill, new Rectangle(40 + (int)(Offset2), HeroGame.SCREENSIZE.Y - 26, (int)(_fill.Width * boss.GetHealthRatio()), _fill.Height), new Rectangle(0, 0, (int)(_fill.Width * boss.GetHealthRatio()), _fill.Height), Color.White * (alphaControl - 1));
            
            

            spriteBatch.Draw(_border, new Vector2(40 + Offset2, HeroGame.SCREENSIZE.Y - 26), Color.White * (alphaControl - 0.5f));

            spriteBatch.Draw(_name, new Vector2(16, _heightOffset) + Offset, Color.White * (alphaControl - 0));
        }
    }
}
