/*
 * Minecart version of the kill trigger. A MinecartHero is released from its cart, a hero on foot
 * is damaged and either killed or held hidden, and any other object is killed. Initialize records
 * every Minecart's position and facing, gathers the stage's obstacles, inverters and flying
 * snakes, and finds the named respawn marker. When a hold ends, UnlockHero uses that record to
 * reset the minecart section and puts the hero at the respawn point. Every listed condition switch
 * must be on for OnCollide to act.
 */
using System.Linq;
using System.Collections.Generic;
using MelneTia.Engine.Music;
using MelneTia.Engine.Music.ScriptedEvents;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;


namespace MelneTia.Objects.Events
{
    class MinecartKillTrigger : EventTrigger
    {
        /// <summary>
        /// Number of Update calls the hero stays held after a non-fatal hit.
        /// </summary>
        const int TotalDramaticTime = 120;

        public Rectangle area;
        private Hero _hero;
        private bool _damagingHero;
        private bool _ignoreHero;
        private List<Switch> _conditions;
        private int _countToReleaseHero;

        /// <summary>
        /// Because the list is static, all MinecartKillTriggers share it: each Initialize replaces
        /// it, and UnlockHero writes rebuilt carts back into it.
        /// </summary>
        private static List<Minecart> _minecarts; // Minecarts are static because they are destroyed after reloading a stage
        private List<CartObstacle> _obstacles;
        private List<Inverter> _inverters;
        /// <summary>
        /// _minecartPositions and _minecartFlipped run parallel to _minecarts, so index i refers to
        /// the same cart in all three.
        /// </summary>
        private List<Vector2> _minecartPositions;
        private List<MinecartFlyingSnake> _minecartFlyingSnakes;
        private List<bool> _minecartFlipped;
        private Vector2 _respawnPoint;
        private string _spawnPointName;

        public MinecartKillTrigger(Rectangle area, string condition, bool ignoreHero, string spawnPointName)
            : base(area, true)
        {
            this.area = area;
            _spawnPointName = spawnPointName;

            _conditions = new List<Switch>();
            if (condition != "")
            {
                // The names are comma-separated and are not trimmed, so a space after a comma
                // stays part of the next name.
                string[] conditions = condition.Split(',');
                foreach (var c in conditions)
                {
                    _conditions.Add(SwitchManager.local.GetSwitch(c));
                    
                }
            }
            _ignoreHero = ignoreHero;

            ignoreCollisionWith.Add(typeof (DedSword));
            ignoreCollisionWith.Add(typeof (CustomMarker));
            ignoreCollisionWith.Add(typeof (KillTrigger));
            ignoreCollisionWith.Add(typeof (RiverKillTrigger));
            ignoreCollisionWith.Add(typeof (ContinousSoundSource));
            ignoreCollisionWith.Add(typeof (MinecartPath));
            ignoreCollisionWith.Add(typeof (AchievementCoin));
            ignoreCollisionWith.Add(typeof (CartObstacle));
            ignoreCollisionWith.Add(typeof (CameraArea));
            ignoreCollisionWith.Add(typeof (Inverter));
            ignoreCollisionWith.Add(typeof (InvisibleWall));
            ignoreCollisionWith.Add(typeof (Boost));
            ignoreCollisionWith.Add(typeof (MinecartKillTrigger));
            ignoreCollisionWith.Add(typeof (OnPositionCheck));

            _hero = Sandbox.Self.hero;
        }

        public override void Initialize()
        {

            base.Initialize();

            // Storing the initial informations of all minecarts
            _minecarts = Sandbox.Self.GetObjects<Minecart>();
            // Taken in the same order as _minecarts to keep the lists aligned by index.
            _minecartPositions = _minecarts.Select(mc => mc.Position).ToList();
            _minecartFlipped = _minecarts.Select(mc => mc.Flipped).ToList();

            _obstacles = Sandbox.Self.GetObjects<CartObstacle>();
            _inverters = Sandbox.Self.GetObjects<Inverter>();
            _minecartFlyingSnakes = Sandbox.Self.GetObjects<MinecartFlyingSnake>();

            List<CustomMarker> markers = Sandbox.Self.GetObjects<CustomMarker>();
            // First throws if no CustomMarker has this name, so the stage needs a matching marker;
            // the hero respawns at the center of its area.
            _respawnPoint = markers.Where(cm => cm.name == _spawnPointName).First().area.Center.ToVector2();
        }

        public override void Update(GameTime gameTime)
        {
            if (Sandbox.Self.hero.collisionBounds.Intersects(area))
            {
                OnCollide(Sandbox.Self.hero); 
            }
            HoldHero();
            base.Update(gameTime);
        }

        private void LockHero()
        {
            _hero.Hurt(4, Rectangle.Empty, false, true, 1f, "", false, true);
            // This flag is set whether or not the hero survives, and cleared at the start of
            // UnlockHero.
            _hero.SetMinecartRespawn(true);
            if (_hero.currentHP > 0)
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
                // Unlike KillTrigger, HP is not forced to 0 here; the hero is only flagged killed
                // and then ignored by this trigger.
                _ignoreHero = true;
                _hero.kill = true;
            }

            Sandbox.Self.AddObject(new DedSword(_hero));
        }

        private void UnlockHero()
        {
            _hero.SetMinecartRespawn(false);

            // Disable camera_3, enable camera_2
            foreach (var sw in _conditions)
            {
                if (sw._name == "camera_3")
                {
                    sw._value = false;
                    SwitchManager.local.SetSwitch("camera_2", true);
                }
            }
            // Uses the marker center found in Initialize, not the last ground position that
            // KillTrigger uses.
            _hero.Position = _respawnPoint;

            for (int i = 0; i < _minecarts.Count; i++)
            {
                var cart = _minecarts[i];

                // Carts still at their start are kept. A moved cart is flagged killed and replaced
                // by a new one built from the recorded position shifted by (-48, -26) and the
                // recorded facing. For example, (500, 300) becomes (452, 274).
                if (!cart.OnInitialPosition)
                {
                    cart.kill = true;
                    // Stone and alien are carried over from the cart being replaced.
                    cart = new Minecart(_minecartPositions[i] - new Vector2(48,26), _minecartFlipped[i], 0, false, cart.Stone, cart.alien);
                    Sandbox.Self.AddObject(cart);
                    // Writing the new cart into the list lets the next reset check and replace it
                    // too.
                    _minecarts[i] = cart;
                }
            }

            // Reactivate all obstacles
            foreach (var obstacle in _obstacles)
            {
                // Obstacles are made visible again, whatever their current state.
                obstacle.visible = true;
            }

            // Deactivate all inverted inverters
            foreach (var inverter in _inverters)
            {
                // Only inverted ones are changed, since reversing the points a second time
                // restores their original order.
                if (inverter.inverted)
                {
                    inverter.inverted = false;
                    inverter.path.points.Reverse();
                }
            }

            // Reset fake deaths of MinecartFlyingSnakes
            foreach (var snake in _minecartFlyingSnakes)
            {
                // Clears the fake-death state on every flying snake gathered in Initialize.
                snake.SetFakeDeath(false);
            }

            _hero.UnlockHero();
            _hero.IgnoreHeroBlink = false;
            _hero.animation.alpha = 1f;
            _hero.CalculateCollisionBounds();
            _countToReleaseHero = 0;
            _hero.BlinkHero(135);
            _hero.OnWater = false;
            _hero.ApplyGravity = true;
            _hero.ChangeState("idle");
            _damagingHero = false;
            SwitchManager.local.SetSwitch("OnMinecart", false);
            // The minecart state ends with the OnMinecart switch off and the HUD letterbox reset.
            Sandbox.Self.hud.letterBox.ResetLetters();
        }

        private void HoldHero()
        {
            if (!_damagingHero)
            {
                return;
            }
            // Same countdown as KillTrigger: 120 held calls, and release on the 121st.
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
            // An empty list never returns early; with several names, every switch must be on.
            foreach (var sw in _conditions)
            {
                if (!sw.value)
                {
                    return;
                }
            }
            // Tested before Hero, so a MinecartHero never reaches the damage branch; it is
            // released at its own current X instead.
            if (otherObject is MinecartHero)
            {
                (otherObject as MinecartHero).ReleaseHero(otherObject.Position.X, true, true);
            }
            else if (otherObject is Hero)
            {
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
                
                base.OnCollide(otherObject);
                otherObject.kill = true;
            }
        }
    }
}
