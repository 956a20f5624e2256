/*
 * While its condition switch is on, drops a Zombie every 200 frames, counting from zero, at a
 * random X on the top edge of its area. The count holds while the switch is off.
 */
using Microsoft.Xna.Framework;
using MelneTia.Objects.Enemies;

namespace MelneTia.Objects.GameObjects
{
  internal class ZombieSpawner : Object2D
  {
    private Rectangle area;
    private Switch targetSwitch;
    private int counter;

    public ZombieSpawner(Rectangle area, string condition)
      : base(null)
    {
      this.area = area;
      this.targetSwitch = SwitchManager.local.GetSwitch(condition);
    }

    public override void Update(GameTime gameTime)
    {
      if (this.targetSwitch.value)
      {
        ++this.counter;
        if (this.counter == 200)
        {
          this.SpawnZombie();
          this.counter = 0;
        }
      }
      base.Update(gameTime);
    }

    private void SpawnZombie()
    {
      Zombie _zombie = new Zombie();
      // Only X is random; Y is always the top of the area.
      _zombie.Position = new Vector2((float) RNG.NextInt(this.area.Left, this.area.Right), (float) this.area.Top);
      Scenes.Sandbox.Self.AddObject((Object2D) _zombie);
    }
  }
}
