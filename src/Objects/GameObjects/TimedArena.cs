/*
 * Runs a timed fight in a fixed area. The hero entering starts the timer and turns on the start
 * switch. After the time runs out, the finish switch turns on once no enemy overlaps the area.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using MelneTia.Objects.Enemies;

namespace MelneTia.Objects.GameObjects
{
  internal class TimedArena : Object2D
  {
    private Switch startSwitch;
    private Switch finishSwitch;
    private int counter;
    private int durationCounter;
    private bool started;

    public TimedArena(Rectangle area, string startedSwitch, string finishedSwitch, int durationSeconds)
      : base(null)
    {
      this.collisionBounds = area;
      this.collidesWithSolid = false;
      this.startSwitch = SwitchManager.local.GetSwitch(startedSwitch);
      this.finishSwitch = SwitchManager.local.GetSwitch(finishedSwitch);
      // Counted in frames at 60 per second, so 30 seconds gives 1800 updates.
      this.durationCounter = 60 * durationSeconds;
    }

    /// <summary>
    /// Left empty so the bounds stay the arena area set in the constructor.
    /// </summary>
    public override void CalculateCollisionBounds()
    {
    }

    public override void Update(GameTime gameTime)
    {
      if (!this.started)
        return;
      --this.durationCounter;
      if (this.durationCounter <= 0)
      {
        this.startSwitch.value = false;
        // This is checked every frame after time is up, so any remaining enemies in the area must
        // still be cleared.
        if (!((IEnumerable<Enemy>) Scenes.Sandbox.Self.GetObjects<Enemy>()).Any<Enemy>((Func<Enemy, bool>) (x => x.collisionBounds.Intersects(this.collisionBounds))))
          this.finishSwitch.value = true;
      }
      base.Update(gameTime);
    }

    public override void OnCollide(Object2D otherObject)
    {
      if (otherObject is Hero && !this.startSwitch.value)
      {
        this.started = true;
        this.startSwitch.value = true;
      }
      base.OnCollide(otherObject);
    }
  }
}
