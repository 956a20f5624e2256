/*
 * Kills objects that touch a rectangular area once every configured switch is on, except for the
 * types listed in the constructor. The hero is handled apart from other objects. Update tests the
 * hero's bounds against the area each frame and calls OnCollide, which hurts the hero by 4 and
 * then either kills the hero or hides and freezes them for a countdown. HoldHero ticks that
 * countdown each update, and when it runs out UnlockHero moves the hero to the center of a named
 * marker, resets every AlienPlatform, and restores air, control and visibility. Initialize must
 * have run before any release, because it fills the platform list and the respawn point.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Events
{
    class AlienPathKillArea : EventTrigger
    {
        /// <summary>
        /// Number of updates the hero stays frozen and invisible after a hit that does not kill
        /// them, before UnlockHero runs.
        /// </summary>
        private const int TotalDramaticTime = 120;
        public Rectangle area;

        private Hero _hero;
        private bool _damagingHero;
        private bool _ignoreHero;
        /// <summary>
        /// Switches built from the comma-separated condition string. OnCollide does nothing unless
        /// all of them are on, and an empty string leaves the list empty, so the area is then
        /// always active.
        /// </summary>
        private List<Switch> _conditions;
        private int _countToReleaseHero;
        private List<AlienPlatform> _alienPlatforms;
        private Vector2 _respawnPoint;
        private string _spawnPointName;

        public AlienPathKillArea(Rectangle area, string condition, bool ignoreHero, string spawnPointName)
            : base(area, true, "", true)
        {
            this.area = area;
            this._spawnPointName = spawnPointName;
            this._conditions = new List<Switch>();

            if (condition != "")
            {
                // Each comma-separated name becomes one switch, so "a,b" yields two. The names are
                // not trimmed.
                var split = condition.Split(',');
                foreach (var cond in split)
                {
                    _conditions.Add(SwitchManager.local.GetSwitch(cond));
                }
            }
            _ignoreHero = ignoreHero;
            ignoreCollisionWith.Add(typeof(DedSword));
            ignoreCollisionWith.Add(typeof(CustomMarker));
            ignoreCollisionWith.Add(typeof(KillTrigger));
            ignoreCollisionWith.Add(typeof(RiverKillTrigger));
            ignoreCollisionWith.Add(typeof(MinecartKillTrigger));
            ignoreCollisionWith.Add(typeof(Raft));
            ignoreCollisionWith.Add(typeof(ContinousSoundSource));
            ignoreCollisionWith.Add(typeof(Vortex));
            ignoreCollisionWith.Add(typeof(WaterArea));
            ignoreCollisionWith.Add(typeof(FlyingSnake));

            _hero = Sandbox.Self.hero;
        }

        public override void Initialize()
        {
            base.Initialize();
            _alienPlatforms = Sandbox.Self.GetObjects<AlienPlatform>();
            var customMarkers = Sandbox.Self.GetObjects<CustomMarker>();
            // First throws if no CustomMarker has this name, so the spawn point name has to match
            // a marker in the stage.
            _respawnPoint = customMarkers.Where(cm => cm.name == _spawnPointName).First().area.Center.ToVector2();
        }

        public override void Update(GameTime gameTime)
        {
            // The hero is tested against the area directly every frame. OnCollide itself then
            // ignores the hero while it is being held or once _ignoreHero is set.
            if (Sandbox.Self.hero.collisionBounds.Intersects(area))
            {
                OnCollide(Sandbox.Self.hero);
            }

            HoldHero();

            base.Update(gameTime);
        }

        private void LockHero()
        {
            // Damage is applied before the HP check, so the check below sees the result of this
            // hit.
            _hero.Hurt(4, Rectangle.Empty, false, true);
            if (_hero.currentHP > 0)
            {
                _damagingHero = true;
                _hero.LockHero();
                _hero.IgnoreHeroBlink = true;
                _hero.animation.alpha = 0;
                _countToReleaseHero = TotalDramaticTime;
            }
            else
            {
                // A fatal hit makes the area stop reacting to the hero for good, so the kill is
                // not repeated on later frames.
                _ignoreHero = true;
                _hero.kill = true;
            }

            // A DedSword is spawned on both outcomes. DedSword is in the ignore list, so the area
            // never kills it.
            Sandbox.Self.AddObject(new DedSword(_hero));
        }

        private void UnlockHero()
        {
            // The hero is moved first and the collision bounds are recalculated further down, so
            // the bounds match the respawn point before normal play resumes.
            _hero.Position = _respawnPoint;
            foreach (var platform in _alienPlatforms)
            {
                platform.Reset(0);
            }
            _hero.CurrentAir = _hero.MaxAir;
            _hero.UnlockHero();
            _hero.IgnoreHeroBlink = false;
            _hero.animation.alpha = 1;
            _hero.CalculateCollisionBounds();
            _countToReleaseHero = 0;
            _hero.BlinkHero(135);
            _hero.OnWater = false;
            _hero.ChangeState("idle", false);
            _damagingHero = false;
        }

        private void HoldHero()
        {
            if (!_damagingHero)
                return;

            // The comparison uses the value before the decrement. Starting from 120, the hero is
            // held for 120 updates, and UnlockHero runs on the 121st, when the stored value is 0.
            if (_countToReleaseHero-- <= 0)
            {
                UnlockHero();
                return;
            }
            if (_countToReleaseHero > 0)
            {
                _hero.Velocity = Vector2.Zero;
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            // If any switch is off, the whole area is disabled, for other objects as well as for
            // the hero.
            foreach (var cond in _conditions)
            {
                if (!cond.value)
                    return;
            }

            // The hero always returns from this branch, so it never reaches the generic kill
            // below.
            if (otherObject is Hero)
            {
                if (!_ignoreHero && !_damagingHero)
                {
                    _hero = otherObject as Hero;

                    LockHero();

                    return;
                }
                return;
            }
            // Extremamente repulsivo, mas funciona
            else if (Sandbox.Self.currentStage == 1 && Sandbox.Self.currentWorld == 1 && otherObject is Snake)
            {
                Engine.Music.ScriptedEvents.CobraNoBuracoEvent.CobraNoBuraco();
            }
            
            Trace.WriteLine(string.Format("Killing {0}", otherObject));

            base.OnCollide(otherObject);
            otherObject.kill = true;
        }
    }
}
