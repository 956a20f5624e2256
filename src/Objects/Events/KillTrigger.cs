/*
 * Kills every non-hero object that collides with its area, and for the hero deals damage and then
 * either kills them or holds them hidden and frozen before returning them to their last ground
 * position. The hero is tested in Update by bounds intersection, and other objects come through
 * OnCollide. An optional switch gates all of it. LockHero starts a hold by setting _damagingHero
 * and _countToReleaseHero. HoldHero counts that down once per Update, and UnlockHero undoes every
 * change once it runs out.
 */
using System.Diagnostics;
using MelneTia.Engine.Music;
using MelneTia.Engine.Music.ScriptedEvents;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;


namespace MelneTia.Objects.Events
{
    class KillTrigger : EventTrigger
    {
        /// <summary>
        /// Number of Update calls the hero stays hidden and frozen after a non-fatal hit.
        /// </summary>
        const int TotalDramaticTime = 120;

        public Rectangle area;
        private Hero _hero;
        private bool _damagingHero;
        private bool _ignoreHero;
        private Switch _condition;
        private int _countToReleaseHero;
        private bool _instaKill;


        public KillTrigger(Rectangle area, string condition, bool ignoreHero, bool instaKill)
            : base(area, true)
        {
            this.area = area;
            // An empty name leaves _condition null, so OnCollide never returns early on the switch
            // check.
            if (condition != "")
            {

                _condition = SwitchManager.local.GetSwitch(condition);
            }
            _ignoreHero = ignoreHero;
            // These types are registered as ignored for collision, including the DedSword this
            // trigger spawns itself and other KillTriggers.
            ignoreCollisionWith.Add(typeof (DedSword));
            ignoreCollisionWith.Add(typeof (CustomMarker));
            ignoreCollisionWith.Add(typeof (KillTrigger));
            ignoreCollisionWith.Add(typeof (ContinousSoundSource));
            ignoreCollisionWith.Add(typeof (Avalanche));
            ignoreCollisionWith.Add(typeof (BigTornado));
            ignoreCollisionWith.Add(typeof (InvisibleWall));
            ignoreCollisionWith.Add(typeof (BossBird));
            ignoreCollisionWith.Add(typeof (Vortex));
            ignoreCollisionWith.Add(typeof (CutsceneCheck));

            _hero = Sandbox.Self.hero;
            _instaKill = instaKill;
        }

        public override void Update(GameTime gameTime)
        {
            // The hero is checked here every Update; the guards in OnCollide keep this from
            // restarting a hold that is already running.
            if (Sandbox.Self.hero.collisionBounds.Intersects(area))
            {
                OnCollide(Sandbox.Self.hero);
            }
            HoldHero();
            base.Update(gameTime);
        }

        private void LockHero()
        {
            // The 4 damage is dealt before HP is read, so the branch below is chosen from the HP
            // left after the hit.
            _hero.Hurt(4, Rectangle.Empty, false);
            // A surviving hero in a non-insta-kill trigger is hidden (alpha 0), stopped, kept out
            // of gravity and locked for TotalDramaticTime Updates.
            if (_hero.currentHP > 0 && !_instaKill)
            {
                _damagingHero = true;
                _hero.LockHero();
                _hero.IgnoreHeroBlink = true;
                _hero.animation.alpha = 0;
                _hero.Velocity = Vector2.Zero;
                _hero.ApplyGravity = false;
                _countToReleaseHero = TotalDramaticTime;
            }
            else
            {
                // Otherwise HP is forced to 0 and _ignoreHero set, so this trigger never locks the
                // hero again.
                _hero.currentHP = 0;
                _ignoreHero = true;
                _hero.kill = true;
            }
            // The DedSword effect is spawned in both branches.
            Sandbox.Self.AddObject(new DedSword(_hero));
        }

        private void UnlockHero()
        {
            // Undoes LockHero and also refills air, sets a 135 blink and switches to the idle
            // state.
            _hero.MoveHeroToLastGroundPosition();
            _hero.CurrentAir = _hero.MaxAir;
            _hero.UnlockHero();
            _hero.IgnoreHeroBlink = false;
            _hero.animation.alpha = 1f;
            _hero.CalculateCollisionBounds();
            _hero.ApplyGravity = true;
            _countToReleaseHero = 0;
            _hero.BlinkHero(135);
            _hero.OnWater = false;
            _hero.ChangeState("idle");
            _damagingHero = false;
        }

        private void HoldHero()
        {
            if (!_damagingHero)
            {
                return;
            }
            // Post-decrement means the test sees the old value: starting from 120, the hero is
            // held for 120 calls, counting the one in the same Update as the hit, and released on
            // the 121st, when 0 is read.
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
            // With a gating switch that is off, nothing is affected, the hero included.
            if (_condition != null && !_condition.value)
            {
                return;
            }

            if (otherObject is Hero)
            {
                // Only one hold runs at a time; a hero already held, or ignored after death or by
                // the constructor flag, is skipped.
                if (!_ignoreHero && !_damagingHero)
                {
                    _hero = otherObject as Hero;
                    LockHero();
                }
                
            }
            else
            {
                // In world 1, stage 1 a Snake also fires CobraNoBuracoEvent before being killed.
                if (Sandbox.Self.currentStage == 1 && Sandbox.Self.currentWorld == 1 && otherObject is Snake)
                {
                    CobraNoBuracoEvent.CobraNoBuraco();
                }

                Trace.WriteLine(string.Format("Killing {0}", otherObject));
                base.OnCollide(otherObject);
                // Every non-hero object goes to the base handler and is then flagged killed.
                otherObject.kill = true;
            }

        }
    }
}
