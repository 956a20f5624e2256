/*
 * Tracks enemies that touch a rectangular area and drives a switch from them. OnCollide collects
 * enemies, and each Update counts the killed ones and kills any Eagle or Vulture whose position
 * leaves the area. Without the override flag, the switch turns true after 60 updates in which
 * every collected enemy is killed. With the flag, it instead shows whether the checkpoint read at
 * construction is at least the spawn value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelneTia.Engine.Core.Objects;
using Microsoft.Xna.Framework;
using MelneTia.Core;
using MelneTia.Scenes;
using static MelneTia.Core.Animation;
using MelneTia.Objects.Enemies;

namespace MelneTia.Objects.GameObjects
{
    class ArenaArea : Object2D
    {
        Switch targetSwitch;
        int counter = 0;
        List<Object2D> enemies = new List<Object2D>();
        bool spawnOverrideSwitch;
        int spawn;
        /// <summary>
        /// Read once in the constructor, so later checkpoint changes are not seen.
        /// </summary>
        int spawningCheckpoint;

        public ArenaArea(Rectangle area, string targetSwitch, bool spawnOverrideSwitch, int spawn) : base(null)
        {
            this.collisionBounds = area;
            this.collidesWithSolid = false;
            this.targetSwitch = SwitchManager.local.GetSwitch(targetSwitch);
            ignoreCollisionWith.Add(typeof(BGFlyingSnake));
            ignoreCollisionWith.Add(typeof(BGMimic));
            ignoreCollisionWith.Add(typeof(Penguin));
            this.spawnOverrideSwitch = spawnOverrideSwitch;
            this.spawn = spawn;
            spawningCheckpoint = Sandbox.Self.checkPoint;
        }

        /// <summary>
        /// Empty, so the constructor's rectangle stays as the collision bounds.
        /// </summary>
        public override void CalculateCollisionBounds()
        {

        }

        public override void Update(GameTime gameTime)
        {
            int s = enemies.Count;
            int deathCount = 0;
            for (int i = 0; i < s; i ++)
            {
                var o = enemies[i];
                if (o.kill)
                {
                    deathCount++;
                }

                if(o is Eagle || o is Vulture)
                {
                    if(!collisionBounds.Contains(o.Position))
                    {
                        o.kill = true;
                    }
                }
            }

            if(!spawnOverrideSwitch)
            {
                // With no enemies collected, 0 >= 0 holds and the counter still advances. The
                // counter never resets, so the 60 updates need not be consecutive.
                if (deathCount >= s)
                {
                    counter++;
                    if (counter >= 60)
                    {
                        targetSwitch.value = true;
                    }
                }
            }
            else if(spawnOverrideSwitch)
            {
                // Recomputed every update; for example, checkpoint 2 and spawn 3 give false.
                targetSwitch.value = spawningCheckpoint >= spawn;
            }

            base.Update(gameTime);
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Repeated collisions with the same enemy add it only once.
            if(otherObject is Enemy && !enemies.Contains(otherObject))
            {
                enemies.Add(otherObject as Enemy);
            }
            base.OnCollide(otherObject);
        }
    }
}
