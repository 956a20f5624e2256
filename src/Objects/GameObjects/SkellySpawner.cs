/*
 * While its condition switch is on, spawns a Spookster every 240 frames at a random X along the
 * top edge of its area. The counter pauses, rather than resetting, while the switch is off.
 */
using Microsoft.Xna.Framework;
using MelneTia.Objects.Enemies;

namespace MelneTia.Objects.GameObjects
{
  internal class SkellySpawner : Object2D
  {
    private Rectangle area;
    private Switch targetSwitch;
    private int counter;

    public SkellySpawner(Rectangle area, string condition, int offset)
      : base(null)
    {
      this.area = area;
      // offset starts the counter part way through. For example, 120 gives the first spawn after
      // 120 frames, so several spawners can be staggered.
      this.counter = offset;
      this.targetSwitch = SwitchManager.local.GetSwitch(condition);
    }

    public override void Update(GameTime gameTime)
    {
      if (this.targetSwitch.value)
      {
        ++this.counter;
        if (this.counter == 240)
        {
          this.SpawnSkelly();
          this.counter = 0;
        }
      }
      base.Update(gameTime);
    }

    private void SpawnSkelly()
    {
      Spookster spookster = new Spookster(false, new Vector2((float) RNG.NextInt(this.area.Left, this.area.Right), (float) this.area.Top));
      Scenes.Sandbox.Self.AddObject((Object2D) spookster);
    }
  }
}
