/*
 * Chooses which barrel the boss throws and defines how barrels behave. BarrelManager keeps a
 * static weight for each barrel kind. GetNextBarrel offers more kinds as the life ratio falls,
 * draws one by weight, then resets the drawn kind's weight low while every other weight grows by
 * one. ReiCobraBarrel rolls under physics and sends hits from walls, the hero, fireballs, the
 * shield and the sword to virtual hooks, which break it by default. Once breaking, it stops, plays
 * a one-shot animation and sets kill when that animation ends. Subclasses override OnBreak and the
 * hooks to release snakes, scatter coins or shrug off hits.
 */
using System.Collections.Generic;
using MelneTia.Core;
using MelneTia.Engine.Tilemap;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects
{
    public static class BarrelManager
    {
        /// <summary>
        /// Weights shared by every call; only BalanceWeights changes them.
        /// </summary>
        private static int _defaultChance = 3;
        private static int _greenChance = -1;
        private static int _yellowChance = -2;
        private static int _goldChance = -1;
        private static int _ironChance = -1;
        private static int _explosiveChance = -1;

        private static void BalanceWeights(BarrelType result)
        {
            // Every weight grows by one on each draw, then the drawn kind is reset below. From the
            // starting values, a GreenSnake draw leaves default 4, green -1, yellow -1, gold 0,
            // iron 0 and explosive 0.
            _defaultChance++;
            _greenChance++;
            _yellowChance++;
            _goldChance++;
            _ironChance++;
            _explosiveChance++;

            switch (result)
            {
                case BarrelType.Default:
                    _defaultChance = 1;
                    break;
                case BarrelType.GreenSnake:
                    _greenChance = -1;
                    break;
                case BarrelType.YellowSnake:
                    _yellowChance = -2;
                    break;
                case BarrelType.GoldBarrel:
                    _goldChance = -1;
                    break;
                case BarrelType.IronBarrel:
                    _ironChance = -2;
                    break;
                case BarrelType.ExplosiveBarrel:
                    _explosiveChance = -2;
                    break;
            }
        }

        /// <summary>
        /// Kinds unlock cumulatively as lifeRatio falls. At 0.7 the draw offers Default twice,
        /// Gold, GreenSnake and YellowSnake, but not Iron (below 0.6) or Explosive (below 0.5).
        /// objs and chances stay index-aligned.
        /// </summary>
        public static ReiCobraBarrel GetNextBarrel(float lifeRatio)
        {
            List<int> chances = new List<int>();
            List<BarrelType> objs = new List<BarrelType>();
            
            objs.Add(BarrelType.Default);
            chances.Add(_defaultChance);
            
            // Below 0.92, Default is listed a second time with the same weight, so it has two
            // entries in the draw.
            if (lifeRatio < 0.92f)
            {
                objs.Add(BarrelType.Default);
                chances.Add(_defaultChance);
            }
            
            if (lifeRatio < 0.9f)
            {
                objs.Add(BarrelType.GoldBarrel);
                chances.Add(_goldChance);
            }
            
            if (lifeRatio < 0.85f)
            {
                objs.Add(BarrelType.GreenSnake);
                chances.Add(_greenChance);
            }
            
            if(lifeRatio < 0.75f)
            {
                objs.Add(BarrelType.YellowSnake);
                chances.Add(_yellowChance);
            }
            
            if(lifeRatio < 0.6f)
            {
                objs.Add(BarrelType.IronBarrel);
                chances.Add(_ironChance);
            }
            
            if(lifeRatio < 0.5f)
            {
                objs.Add(BarrelType.ExplosiveBarrel);
                chances.Add(_explosiveChance);
            }


            BarrelType result = RNG.WeightedRandom(objs, chances);
            // Updates the shared weights from this draw before the barrel is built.
            BalanceWeights(result);

            switch (result)
            {
                case BarrelType.Default: return new DefaultBarrel();
                case BarrelType.GoldBarrel: return new GoldBarrel();
                case BarrelType.GreenSnake: return new GreenSnakeBarrel();
                case BarrelType.YellowSnake: return new YellowSnakeBarrel();
                case BarrelType.IronBarrel: return new IronBarrel();
                case BarrelType.ExplosiveBarrel: return new DefaultBarrel();
            }

            // Fallback for any kind the switch does not list.
            return new DefaultBarrel();
        }
    }

    /// <summary>
    /// Once breaking is set it stays set in this class, and it is set only through BreakBarrel.
    /// </summary>
    public abstract class ReiCobraBarrel : DynamicObject, ISwordable
    {
        private Animation animation;
        private bool breaking;
        /// <summary>
        /// Milliseconds of ground time, used to space out the rolling sound.
        /// </summary>
        private int counter;

        public ReiCobraBarrel(Texture2D texture) : base(texture)
        {
            collidesWithSolid = true;
            isSolid = false;


            animation = new Animation(Loader.LoadTexture("Objects/barrel_breaking", Loader.ContentGroup.LEVEL));
            // The finish callback sets kill, so kill is raised only after the break animation has
            // played once.
            animation.AddAnimationC("break", 64, 64, 4, 4, Animation.LoopType.LoopOnce, onFinishAnimation: () => { kill = true; });
            animation.SetAnimation("break", false);

            SoundManager.CreateSound("Barrel_break", "Content/Sound/Level 1/Barrel_break.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Barrel_fall", "Content/Sound/Level 1/Barrel_fall.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Barrel_roll", "Content/Sound/Level 1/Barrel_roll.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            // Collisions with PunchArrow objects are ignored.
            ignoreCollisionWith.Add(typeof(PunchArrow));
        }

        public override void Update(GameTime gameTime)
        {
            if (OnGround)
            {
                // The roll sound plays when counter is 0 and the barrel is on screen. Because
                // counter wraps to 0 after passing 900, the sound repeats over ground time: at 16
                // ms per frame, counter reaches 912 after 57 frames and resets.
                if (counter == 0 && onScreen)
                {
                    SoundManager.PlaySceneSoundFX("Barrel_roll").setVolume(0.55f);
                }

                // Adds the fixed target step, not the measured elapsed time.
                counter += (int)HeroGame.Self.TargetElapsedTime.TotalMilliseconds;
            }

            if (counter > 900)
            {
                counter = 0;
            }

            if (breaking)
            {
                // The break sound plays only while the barrel still has horizontal speed. The next
                // line zeroes that speed, so the sound plays once, on the first breaking frame.
                if (Velocity.X != 0 && onScreen)
                {
                    SoundManager.PlaySceneSoundFX("Barrel_break").setVolume(0.35f);
                }
                Velocity.X = 0;
                // While breaking, base.Update is not called; only the animation advances.
                collidesWithSolid = false;
                animation.Update();
            }
            else
            {
                if (collisionBounds.Intersects(Sandbox.Self.hero.shieldBounds))
                {
                    OnColideWithShield();
                }
                base.Update(gameTime);

                // Spin follows horizontal speed, so the rolling direction matches travel and a
                // stopped barrel does not turn.
                Rotation += Velocity.X * 2;
            }
        }

        public override void OnHitGround()
        {
            if (onScreen)
            {
                SoundManager.PlaySceneSoundFX("Barrel_fall").setVolume(0.7f);
            }
            base.OnHitGround();
        }

        public override void OnCollide(Tile tile)
        {
            // Sloped tiles never trigger the wall probe.
            if (breaking || tile is SlopedTile)
                return;

            // Probes a point 2 px beyond the leading edge at mid-height. When Velocity.X is zero,
            // the left side is probed.
            Point p = Velocity.X <= 0 ? new Point(collisionBounds.Left - 2, collisionBounds.Center.Y) : new Point(collisionBounds.Right + 2, collisionBounds.Center.Y);

            // Counts as a wall only if the point is solid and not part of a slope.
            if (Sandbox.Self.PointCast(p) && !Sandbox.Self.PointCastSlope(p))
                OnColideWithSolid();

            base.OnCollide(tile);
        }


        public override void OnCollide(Object2D otherObject)
        {
            if (breaking)
                return;

            base.OnCollide(otherObject);

            if (otherObject is HeroFireball)
                OnColideWithHeroFireball();

            if (otherObject is Hero hero)
            {
                // The hero takes 2 damage, and the barrel's hero hook runs whether or not the hurt
                // landed.
                bool success = hero.Hurt(2, collisionBounds);
                OnColideWithHero();

                // A hit that lands clears the boss's CanRecieveAchievement flag.
                if (success)
                    ReiCobraBoss.CanRecieveAchievement = false;
            }

            Point p = Velocity.X <= 0 ? new Point(collisionBounds.Left - 2, collisionBounds.Center.Y) : new Point(collisionBounds.Right + 2, collisionBounds.Center.Y);

            // Same probe as the tile handler, but without the slope exclusion.
            if (Sandbox.Self.PointCast(p))
                OnColideWithSolid();

        }

        public virtual void HitBySword()
        {
            BreakBarrel();
        }

        public virtual void OnColideWithSolid()
        {
            BreakBarrel();
        }

        public virtual void OnColideWithHero()
        {
            BreakBarrel();
        }

        public virtual void OnColideWithHeroFireball()
        {
            BreakBarrel();
        }

        /// <summary>
        /// Empty hook, called each time BreakBarrel runs.
        /// </summary>
        public virtual void OnBreak()
        {
            
        }

        public virtual void OnColideWithShield()
        {
            // The shield reflects the barrel: horizontal speed flips and Y is set to -2 for a
            // small hop.
            Velocity.X = -Velocity.X;
            Velocity.Y = -2;
        }

        protected void BreakBarrel()
        {
            // BreakBarrel does not check whether the barrel is already breaking, so OnBreak can
            // run more than once for the same barrel.
            breaking = true;
            OnBreak();
        }



        public override void Draw(SpriteBatch spriteBatch)
        {
            if (breaking)
            {
                // While breaking, only the animation is drawn, centred on Position.
                animation.DrawCentered(spriteBatch, Position);
                return;
            }
            base.Draw(spriteBatch);
        }
    }

    class DefaultBarrel : ReiCobraBarrel
    {
        public DefaultBarrel() : base(Loader.LoadTexture("Enemies/DLC_MINIBOSS/reicobra/barrel", Loader.ContentGroup.LEVEL))
        {
            
        }
    }

    class GreenSnakeBarrel : ReiCobraBarrel
    {
        private int _counterToReleaseSnake;
        private bool spawnedSnake;
        public GreenSnakeBarrel() : base(Loader.LoadTexture("Enemies/DLC_MINIBOSS/reicobra/barrel_snake", Loader.ContentGroup.LEVEL))
        {
            // Updates left until this barrel breaks on its own.
            _counterToReleaseSnake = RNG.NextInt(60, 350);
        }

        public override void Update(GameTime gameTime)
        {
            // The == 0 test fires once. After the counter passes zero it keeps falling and never
            // triggers again.
            if (--_counterToReleaseSnake == 0)
            {
               BreakBarrel(); 
            }
            base.Update(gameTime);
        }

        public override void OnBreak()
        {
            // Spawns at most one snake per barrel, and none while 5 or more Snake objects exist.
            if (!spawnedSnake && Sandbox.Self.GetIObjects<Snake>().Count < 5)
            {
                Snake sn = new Snake(0,0,"", "");
                sn.Position = Position;
                // The snake starts 10 px above the barrel with a Y velocity of -3.
                sn.Position.Y-=10;
                sn.Velocity.Y = -3;
                sn.NoDrop = true;
                Sandbox.Self.AddObject(sn);
                spawnedSnake = true;
            }

            base.OnBreak();
        }
    }

    class YellowSnakeBarrel : ReiCobraBarrel
    {
        private int _counterToReleaseSnake;
        private bool spawnedSnake;

        public YellowSnakeBarrel() : base(Loader.LoadTexture("Enemies/DLC_MINIBOSS/reicobra/barrel_snake", Loader.ContentGroup.LEVEL))
        {
            
            // The delay is the sum of two random draws.
            _counterToReleaseSnake = RNG.NextInt(30, 130) + RNG.NextInt(30, 100);
        }

        public override void Update(GameTime gameTime)
        {
            if (--_counterToReleaseSnake == 0)
            {
                BreakBarrel(); 
            }
            base.Update(gameTime);
        }

        public override void OnBreak()
        {
            if (!spawnedSnake && Sandbox.Self.GetIObjects<Snake>().Count < 5)
            {
                Snake sn = new Snake(0,0,"", "", true);
                sn.Position = Position;
                sn.Position.Y-=10;
                sn.Velocity.Y = -3;
                sn.NoDrop = true;
                Sandbox.Self.AddObject(sn);
                spawnedSnake = true;
            }

            base.OnBreak();
        }
    }
    
    class GoldBarrel : ReiCobraBarrel
    {
        public GoldBarrel() : base(Loader.LoadTexture("Enemies/DLC_MINIBOSS/reicobra/barrel_star", Loader.ContentGroup.LEVEL))
        {
            
        }
        public override void OnBreak()
        {
            SpawnCoins(RNG.NextInt(2, 4));
            base.OnBreak();
        }

        public override void HitBySword()
        {
            // The sword adds this larger batch. base.HitBySword then breaks the barrel, which
            // calls OnBreak and adds its smaller batch too.
            SpawnCoins(RNG.NextInt(8, 18));
            base.HitBySword();
        }

        private void SpawnCoins(int totalAmount)
        {
            // Splits the total greedily into 25-, 10- and 1-value coins: 17 becomes one 10-value
            // coin and seven 1-value coins.
            while (totalAmount >= 25)
            {
                SpawnCoin(25);
                totalAmount -= 25;
            }
            while (totalAmount >= 10)
            {
                SpawnCoin(10);
                totalAmount -= 10;
            }
            while (totalAmount > 0)
            {
                SpawnCoin(1);
                totalAmount--;
            }
        }

        private void SpawnCoin(int value)
        {
            // Values other than 25 and 10 keep the empty type.
            string type = "";

            if (value == 25)
                type = "G";
            
            if (value == 10)
                type = "M";
            
            Coin coin = new Coin(true, type);
            coin.Position = collisionBounds.Center.ToVector2();
            coin.Velocity = RNG.NextVector2(-2.5f, 2.5f, -5, -2.5f);
            Sandbox.Self.AddObject(coin);
        }
    }

    class IronBarrel : ReiCobraBarrel
    {
        /// <summary>
        /// Set on the first wall hit, so the second wall hit breaks the barrel.
        /// </summary>
        private bool _bounced;

        public IronBarrel() : base(Loader.LoadTexture("Enemies/DLC_MINIBOSS/reicobra/barrel_iron", Loader.ContentGroup.LEVEL))
        {
            
        }

        /// <summary>
        /// These empty overrides stop the hero, shield, fireballs and sword from breaking or
        /// deflecting the iron barrel. OnCollide still hurts the hero on contact.
        /// </summary>
        public override void OnColideWithHero()
        {
            
        }
        
        public override void OnColideWithShield()
        {
            
        }

        public override void OnColideWithHeroFireball()
        {
            
        }

        public override void HitBySword()
        {
            
        }

        public override void OnColideWithSolid()
        {
            // The first wall hit reverses horizontal speed with a -2 hop. The next wall hit falls
            // through to the base, which breaks the barrel.
            if (!_bounced)
            {
                _bounced = true;
                Velocity.X = -Velocity.X;
                Velocity.Y = -2;
                return;
            }
            base.OnColideWithSolid();
        }
    }

}
