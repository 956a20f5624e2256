/*
 * Turns an area into a kill zone for the rail platform section. Each update the hero is tested
 * against the area. On overlap the hero takes 4 damage. If the hero survives, they are hidden and
 * frozen for a fixed number of updates, then moved to a named marker while rail platforms, beam
 * triggers and lifts restart and "beamedEnemy" enemies are removed. Other objects that collide are
 * killed, except the types on the ignore list. An optional switch turns the zone on and off.
 * RailPlatKillArea only spawns the real trigger and removes itself.
 */
using MelneTia.Engine.Music.ScriptedEvents;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace MelneTia.Objects.Events
{
    class RailPlatKillTrigger : EventTrigger
    {
        /// <summary>
        /// Counted in HoldHero calls, which is one per Update, not in milliseconds.
        /// </summary>
        const int TotalDramaticTime = 120;

        public Rectangle area;
        Hero _hero;
        bool _damagingHero;
        bool _ignoreHero;
        /// <summary>
        /// Stays null when no condition name is given, and then the zone is always active.
        /// </summary>
        Switch _condition;

        /// <summary>
        /// Counts down while the hero is held. UnlockHero runs once it has passed zero.
        /// </summary>
        int _countToReleaseHero;

        List<RailPlatform> _raftLines;
        List<Lift> _lifts;
        List<BeamTrigger> _beamTriggers;

        Vector2 _respawnPoint;
        string _spawnPointName;

        public RailPlatKillTrigger(Rectangle area, string condition, bool ignoreHero, string spawnPointName) : base(area, true, "", true)
        {
            this.area = area;
            _spawnPointName = spawnPointName;

            if (condition != "")
                _condition = SwitchManager.local.GetSwitch(condition);

            _ignoreHero = ignoreHero;

            // Objects of these types are exempt from being killed by this zone.
            ignoreCollisionWith.Add(typeof(DedSword));
            ignoreCollisionWith.Add(typeof(CustomMarker));
            ignoreCollisionWith.Add(typeof(KillTrigger));
            ignoreCollisionWith.Add(typeof(RiverKillTrigger));
            ignoreCollisionWith.Add(typeof(ContinousSoundSource));

            // Captured at construction and replaced by the colliding hero in OnCollide.
            _hero = Sandbox.Self.hero;
        }

        public override void Initialize()
        {
            base.Initialize();
            // The platforms, lifts and beam triggers are gathered once here, so objects added
            // later are not reset on respawn.
            _raftLines = Sandbox.Self.GetObjects<RailPlatform>();
            _lifts = Sandbox.Self.GetIObjects<Lift>();
            _beamTriggers = Sandbox.Self.GetIObjects<BeamTrigger>();

            List<CustomMarker> objs = Sandbox.Self.GetObjects<CustomMarker>();
            // A CustomMarker named _spawnPointName must exist. First throws when no marker
            // matches, and the first match is used when several do.
            _respawnPoint = objs.Where((cm) => cm.name == _spawnPointName).First().area.Center.ToVector2();
        }

        public override void Update(GameTime gameTime)
        {
            // The hero is tested against the area directly each frame, and HoldHero then advances
            // any hold in progress before the base update runs.
            if (Sandbox.Self.hero.collisionBounds.Intersects(this.area))
                OnCollide(Sandbox.Self.hero);

            HoldHero();

            base.Update(gameTime);
        }

        /// <summary>
        /// The DedSword is added whether or not the hit was fatal.
        /// </summary>
        void LockHero()
        {
            _hero.Hurt(4, Rectangle.Empty, false, true, 1, "", false, false);

            if (_hero.currentHP <= 0)
            {
                // On a fatal hit, the hero is removed and this zone ignores the hero from then on
                // instead of starting a hold.
                _ignoreHero = true;
                _hero.kill = true;
            }
            else
            {
                // Marks the hold as started so that further overlaps cannot lock the hero again
                // until UnlockHero clears it.
                _damagingHero = true;
                _hero.LockHero();
                _hero.IgnoreHeroBlink = true;
                _hero.animation.alpha = 0;
                _hero.Velocity = Vector2.Zero;
                _hero.ApplyGravity = false;
                _countToReleaseHero = TotalDramaticTime;
            }
            Sandbox.Self.AddObject(new DedSword(_hero));
        }

        void UnlockHero()
        {
            // The position is set before CalculateCollisionBounds below, so that the bounds match
            // the respawn point.
            _hero.Position = _respawnPoint;

            foreach (RailPlatform platform in _raftLines)
                platform.StartPlat();

            foreach (BeamTrigger trigger in _beamTriggers)
                trigger.Reset();

            foreach (Lift lift in _lifts)
                lift.ResetLift();

            // Enemies named "beamedEnemy" are removed without drops, so restarting the section
            // does not yield extra loot.
            var beamedEnemies = Sandbox.Self.GetObjectsByName<Enemy>("beamedEnemy");
            foreach (Enemy enemy in beamedEnemies)
            {
                enemy.NoDrop = true;
                enemy.kill = true;
            }
                

            _hero.UnlockHero();
            _hero.IgnoreHeroBlink = false;
            _hero.animation.alpha = 1;
            _hero.CalculateCollisionBounds();

            _countToReleaseHero = 0;
            _hero.ApplyGravity = true;
            _hero.BlinkHero(135);
            _hero.OnWater = false;

            _hero.ChangeState("idle", false);
            _damagingHero = false;
        }

        /// <summary>
        /// Because the decrement is postfix, a hold starting at 120 checks 120 down to 1 on calls 1
        /// to 120. Velocity is zeroed on calls 1 to 119, when the decremented value is still
        /// positive. Call 121 sees 0 and unlocks the hero, and UnlockHero puts the counter back to
        /// 0.
        /// </summary>
        void HoldHero()
        {
            if (!_damagingHero)
                return;

            if (_countToReleaseHero-- <= 0)
                UnlockHero();
            else
            if (_countToReleaseHero > 0)
                _hero.Velocity = Vector2.Zero;
        }

        public override void OnCollide(Object2D otherObject)
        {
            // While the condition switch is off, the zone ignores every object, the hero included.
            if (_condition != null && !_condition.value)
                return;

            if (otherObject is Hero)
            {
                // A hero who is already being held, or whom the zone ignores after a fatal hit, is
                // not hurt again.
                if (!_ignoreHero && !_damagingHero)
                {
                    _hero = otherObject as Hero;
                    LockHero();
                }
            }
            else
            {
                // A Snake that falls in on world 1, stage 1 also starts the CobraNoBuraco event
                // before it is killed.
                if (Sandbox.Self.currentStage == 1 && Sandbox.Self.currentWorld == 1 && otherObject is Snake)
                    CobraNoBuracoEvent.CobraNoBuraco();
                  
                Trace.WriteLine(string.Format("Killing {0}", otherObject));
                base.OnCollide(otherObject);
                otherObject.kill = true;
            }
        }
    }

    class RailPlatKillArea : EventTrigger
    {
        public RailPlatKillArea(Rectangle area, string condition, bool ignoreHero, string spawnPointName) : base(area, false, "", true)
        {
            // Adds the real kill trigger with the same parameters, then marks this placeholder for
            // removal.
            Sandbox.Self.AddObject(new RailPlatKillTrigger(area, condition, ignoreHero, spawnPointName));
            kill = true;
        }
    }
}
