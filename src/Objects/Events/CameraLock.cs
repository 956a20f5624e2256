/*
 * Locks the camera and the hero inside a rectangle whenever the hero's collision box overlaps it,
 * as long as it is active and its optional switch is on. Update does the overlap test itself and
 * calls OnCollide, which sets the camera bounds and then clamps the hero's position. Trigger flips
 * the active flag.
 */
namespace MelneTia.Objects.Events;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;

class CameraLock : Object2D
{
    Rectangle area;
    bool onlyY, onlyX;
    Switch condition;
    bool active = true;
    public CameraLock(Rectangle area, string condition) : base(null)
    {
        this.area = area;
        collidesWithSolid = false;
        if (condition != "")
        {
            this.condition = SwitchManager.local.GetSwitch(condition);  
        }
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
        if (Sandbox.Self.hero.collisionBounds.Intersects(area))
        {
            OnCollide(Sandbox.Self.hero);
        }
    }
    public override void OnCollide(Object2D otherObject)
    {

        if (!active) return;

        if (condition != null) {
            if (!condition.value) return;
        }
        if (otherObject is Hero)
        {
            if (onlyY) {
                Sandbox.Self.camera.minBounds.Y = area.Y;
                Sandbox.Self.camera.maxBounds.Y = area.Y + area.Height;
            } else if (onlyX) {
                Sandbox.Self.camera.minBounds.X = area.X;
                Sandbox.Self.camera.maxBounds.X = area.X + area.Width;
            }
            else {
                Sandbox.Self.camera.minBounds = new Vector2(area.X, area.Y);
                Sandbox.Self.camera.maxBounds = new Vector2(area.X + area.Width, area.Y + area.Height);
            }

            // The hero's X is kept 16 units inside each side, while Y is only kept between top and
            // bottom; for example, with area X from 0 to 320, a hero at X 5 moves to 16.
            Sandbox.Self.hero.Position = Vector2.Clamp(Sandbox.Self.hero.Position, new Vector2(area.Left + 16, area.Top), new Vector2(area.Right - 16, area.Bottom));
        }
        base.OnCollide(otherObject);
    }
    public override void CalculateCollisionBounds()
    {
        // The collision box is a zero-size rectangle at -9999, while the overlap test in Update
        // uses area directly.
        collisionBounds = new Rectangle(-9999, -9999, 0, 0);
    }
}
