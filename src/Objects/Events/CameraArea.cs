/*
 * Adjusts the camera's min and max bounds from a rectangle, but only while the area is active and
 * its optional switch is on. Each Update either sets bounds from the hero's horizontal position
 * (when ignoreHeroY holds) or for any hero position (when ignoreHeroX holds). When ignoreHeroY is
 * off, it instead sets them when the hero's collision box touches the area, through
 * OnCollideWithHero. Trigger flips the active flag, so other events can switch the area on and
 * off.
 */
namespace MelneTia.Objects.Events;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Objects.GameObjects;

class CameraArea : Object2D
{
    public Rectangle area;
    public bool onlyY = true, ignoreHeroY, onlyX, ignoreHeroX;
    public bool active, hardset;
    /// <summary>
    /// In the onlyY branch of Update, _onlyBotton skips the top clamp and _onlyTop skips the bottom
    /// clamp.
    /// </summary>
    bool _onlyTop = false, _onlyBotton = false;
    bool _clampOnlyLeft, _clampOnlyRight;
    public Switch condition;
    public CameraArea(Rectangle area, bool onlyY, bool ignoreHeroY, bool deactivate, string condition, bool ignoreHeroX = false, bool hardset = false, bool onlyX = false, bool clampOnlyLeft = false, bool onlyBotton = false, bool onlyTop = false, bool clampOnlyRight = false) : base(null)
    {
        this.area = area;
        this.onlyY = onlyY;
        this.ignoreHeroY = ignoreHeroY;
        active = !deactivate;
        this.ignoreHeroX = ignoreHeroX;
        this.hardset = hardset;
        this.onlyX = onlyX;
        _clampOnlyLeft = clampOnlyLeft;
        _clampOnlyRight = clampOnlyRight;
        _onlyTop = onlyTop;
        _onlyBotton = onlyBotton;
        collidesWithSolid = false;
        ignoresCollision = true;      
        // An empty condition leaves the field null, which Update and OnCollideWithHero read as
        // always met.
        if (condition != "")
        {
            this.condition = SwitchManager.local.GetSwitch(condition);  
        }
        ignoreCollisionWith.Add(typeof(Coin));
    }
    
    public override void Draw(SpriteBatch spriteBatch)
    {
    }

    public override void Initialize()
    {
        base.Initialize();
    }
    public override void Trigger()
    {
        active = !active;
        base.Trigger();
    }
    public override void Update(GameTime gameTime)
    {
        base.Update(gameTime);

        if (!active) return;
        if (condition != null) {
            if (!condition.value) return;
        }

        // Snaps the camera straight to the area's centre only when both hero checks are off and
        // hardset is set; the bound changes below still run in the same frame.
        if (ignoreHeroX && ignoreHeroY && hardset)
        {
            Sandbox.Self.camera.HardsetPosition(area.Center.ToVector2());
        }

        if ((ignoreHeroY && Sandbox.Self.hero.Position.X.Between(area.Left, area.Right)) || ignoreHeroX)
        {
            // Example with area (0, 100, 320, 180) and a hero at Y 150: 150 < 280 sets minBounds.Y
            // to 100, and 150 > 100 sets maxBounds.Y to 280.
            if (onlyY) {
                if (!_onlyBotton)
                    if (Sandbox.Self.hero.Position.Y < area.Y + area.Height) {
                        Sandbox.Self.camera.minBounds.Y = area.Y;
                    }
                if (!_onlyTop)
                    if (Sandbox.Self.hero.Position.Y > area.Y) {
                        Sandbox.Self.camera.maxBounds.Y = area.Y + area.Height;
                    }
            } else if (onlyX) {
                if (!_clampOnlyRight)
                    Sandbox.Self.camera.minBounds.X = area.X;
                if (!_clampOnlyLeft)
                    Sandbox.Self.camera.maxBounds.X = area.X + area.Width;
            } else {
                // In the full-box case the lower bound is always set, while _clampOnlyLeft keeps
                // the previous upper bound.
                Sandbox.Self.camera.minBounds = new Vector2(area.X, area.Y);
                if (!_clampOnlyLeft)
                    Sandbox.Self.camera.maxBounds = new Vector2(area.X + area.Width, area.Y + area.Height);
            }
        }
        if (!ignoreHeroY)
        {
            if (Sandbox.Self.hero.collisionBounds.Intersects(area))
            {
                OnCollideWithHero(Sandbox.Self.hero);
            }    
        }

        
    }
    public void OnCollideWithHero(Hero hero)
    {

        if (!active) return;
        if (condition != null) {
            if (!condition.value) return;
        }
        if (!ignoreHeroY)
        {
            if (onlyY) {
                Sandbox.Self.camera.minBounds.Y = area.Y;
                Sandbox.Self.camera.maxBounds.Y = area.Y + area.Height;
            } else if (onlyX) {
                if (!_clampOnlyRight)
                    Sandbox.Self.camera.minBounds.X = area.X;
                if (!_clampOnlyLeft)
                    Sandbox.Self.camera.maxBounds.X = area.X + area.Width;
            }
            else {
                Sandbox.Self.camera.minBounds = new Vector2(area.X, area.Y);
                Sandbox.Self.camera.maxBounds = new Vector2(area.X + area.Width, area.Y + area.Height);
            }

        }

    }
    public override void CalculateCollisionBounds()
    {
        // The collision box is empty, so the hero test in Update works against area directly
        // rather than this box.
        collisionBounds = Rectangle.Empty;
    }
}
