/*
 * Trigger areas for the minecart section. A non-wall area drops the MinecartHero off its cart at
 * the area's bottom edge. A reset area also puts the level back as it was: it records the carts'
 * starting positions and facings in Initialize and, when hit, respawns moved carts, shows the
 * obstacles again, restores the inverted paths and brings back the flying snakes.
 */
using Microsoft.Xna.Framework;
using MelneTia.Scenes;
using System.Collections.Generic;
using System.Linq;
using MelneTia.Objects.Enemies;

namespace MelneTia.Objects.GameObjects
{
    class CrashArea : Object2D
    {

        bool _wall;
        bool _reset;
        /// <summary>
        /// Static, so every CrashArea shares one cart list; each reset area's Initialize replaces
        /// it.
        /// </summary>
        static List<Minecart> _minecarts;
        List<CartObstacle> _obstacles;
        List<Inverter> _inverters;
        List<Vector2> _minecartPositions;
        List<MinecartFlyingSnake> _minecartFlyingSnakes;
        List<bool> _minecartFlipped;
        Vector2 _respawnPoint;
        string _spawnPointName;

        public CrashArea(Rectangle area, bool wall, string spawnPointName, bool reset = false)
            :base(null)
        {
            collisionBounds = area;
            _wall = wall;
            _reset = reset;
            _spawnPointName = spawnPointName;
            collidesWithSolid = false;

            SoundManager.CreateSound("Carrinho batendo", "Content/Sound/Level 5/Carrinho batendo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            ignoreCollisionWith.Add(typeof(BreakJar));
            ignoreCollisionWith.Add(typeof(ZombieSnake));
            ignoreCollisionWith.Add(typeof(CrashArea));
            ignoreCollisionWith.Add(typeof(Scorpion));
        }

        public override void Initialize()
        {
            base.Initialize();
            if (_reset)
            {
                // Only reset areas take this snapshot, and ResetMinecart reads it, so it must run
                // in Initialize before any collision.
                _minecarts = Sandbox.Self.GetObjects<Minecart>();
                _minecartPositions = _minecarts.Select(mc => mc.Position).ToList();
                _minecartFlipped = _minecarts.Select(mc => mc.Flipped).ToList();
                _obstacles = Sandbox.Self.GetObjects<CartObstacle>();
                _inverters = Sandbox.Self.GetObjects<Inverter>();
                _minecartFlyingSnakes = Sandbox.Self.GetObjects<MinecartFlyingSnake>();
                var marks = Sandbox.Self.GetObjects<CustomMarker>();
                // First throws if no marker has the given spawn point name.
                _respawnPoint = marks.Where(cm => cm.name == _spawnPointName).First().area.Center.ToVector2();
            }
        }

        void ResetMinecart()
        {
            for (int i = 0; i < _minecarts.Count; i++)
            {
                Minecart mC = _minecarts[i];
                if (!mC.OnInitialPosition)
                {
                    mC.kill = true;
                    // Built at the recorded Position minus (48, 26) with the same facing, stone
                    // and alien values; the new cart goes into the shared list so later resets
                    // track it.
                    mC = new Minecart(_minecartPositions[i] - new Vector2(48, 26), _minecartFlipped[i], 0, false, mC.Stone, mC.alien);
                    Sandbox.Self.AddObject(mC);
                    _minecarts[i] = mC;
                }
            }
            foreach (var cartObstacle in _obstacles)
            {
                cartObstacle.visible = true;
            }
            foreach (var inverter in _inverters)
            {
                if (inverter.inverted)
                {
                    inverter.inverted = false;
                    // Reversing the points again undoes the reversal made by the Inverter, which
                    // restores the path's first direction.
                    inverter.path.points.Reverse();
                }
            }
            foreach (var snake in _minecartFlyingSnakes)
            {
                snake.SetFakeDeath(false);
            }
        }

        public override void CalculateCollisionBounds()
        {
            //Handled within the constructor
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is MinecartHero)
            {
                // A wall area does not release the hero, but a wall area with reset still resets.
                if (!_wall)
                    (otherObject as MinecartHero).ReleaseHero(collisionBounds.Bottom, _wall, true);
                if (_reset)
                    ResetMinecart();
            }
            
            base.OnCollide(otherObject);
        }
    }
}
