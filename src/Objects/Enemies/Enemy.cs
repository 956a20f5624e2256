/*
 * Base for enemies that combines a named state table, whose current entry's action runs each
 * frame, with damage tint timers and the drop roll and kill bookkeeping done on destruction.
 * Subclasses register states with AddState and switch with ChangeState, which also selects the
 * animation of the same name. They override Hurt and can add per-frame logic in CustomUpdate.
 * Update recomputes collision bounds before running the state, so state code reads the current
 * frame's bounds.
 */
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace MelneTia.Objects.Enemies
{
    class Enemy : AnimatedDynamicObject
    {
        protected int flinchInvulTime { get { return 0; } set { } }
        /// <summary>
        /// Keyed by state name; as with any Dictionary, AddState throws on a duplicate name and
        /// ChangeState throws on an unknown one.
        /// </summary>
        protected Dictionary<string, EnemyState> states = new Dictionary<string, EnemyState>();
        protected EnemyState currentState;
        /// <summary>
        /// Switch names set to true on destruction and on hero damage; an empty string means no
        /// switch.
        /// </summary>
        protected string onDeathSwitch = "", onDamageSwitch = "";
        protected Color damageTint = Color.GhostWhite;
        protected bool stateChanged;
        /// <summary>
        /// invulTime and tintTimer drop by one per Update; a tintTimer of 10 draws the full damage
        /// tint.
        /// </summary>
        public int HP, invulTime, tintTimer;
        /// <summary>
        /// The chances are fractions compared against a single roll in CalculateDrops;
        /// averageGoldDrop is split into coins.
        /// </summary>
        public float healthDropChance, goldDropChance, energyDropChance, cardDropChance, averageGoldDrop;
        private bool ded;
        /// <summary>
        /// Suppresses all drops unless DropOnlyHearts has been called.
        /// </summary>
        public bool NoDrop;
        private bool onlyDropHealth;

        /// <summary>
        /// Defaults give a 50% gold chance worth 5 and a 20% heart chance, with no energy or card
        /// drops.
        /// </summary>
        public Enemy(Texture2D texture, Animation animation = null) : base(texture, animation)
        {
            collidesWithSolid = true;
            lowPriority = false;
            spriteLayer = 2;
            crossbowLock = true;
            averageGoldDrop = 5;
            goldDropChance = 0.5f;
            healthDropChance = 0.2f;
            energyDropChance = 0f;
            cardDropChance = 0;
            ignoreCollisionWith.Add(typeof(Coin));
        }

        public override void Update(GameTime gameTime)
        {
            CalculateCollisionBounds();
            // Cleared before the state runs, so a ChangeState call during this frame sets it
            // again.
            stateChanged = false;
            currentState?.Update();
            CustomUpdate();
            if (invulTime > 0) invulTime--;
            if (flinchInvulTime > 0) flinchInvulTime--;
            if (tintTimer > 0) tintTimer--;
            if (HP <= 0 && !ded)
            {
                ded = true;
            }
            base.Update(gameTime);
        }

        protected virtual void CustomUpdate() { }

        protected virtual void AddState(string state, System.Action update)
        {
            states.Add(state, new EnemyState(state, update));
        }

        public virtual void ChangeState (string state, bool changeAnimation = true)
        {
            currentState = states[state];
            if (changeAnimation)
            {
                // Uses the state name as the animation name.
                animation.SetAnimation(state, false);
                animation.Update();
                animation.SetAnimation(state, false);
                animation.Update();
            }
            stateChanged = true;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (tintTimer > 0)
            {
                // Tint strength scales with the timer: 10 gives the full damageTint and 5 gives
                // half.
                ShaderManager.tintEffect.Parameters["tintColor"].SetValue((damageTint * (tintTimer / 10f)).ToVector4());
                animation.DrawCentered(spriteBatch, Position, ShaderManager.tintEffect);
            }
            else
                animation.DrawCentered(spriteBatch, Position);
            if (HeroGame.DrawDebug)
                spriteBatch.DrawRectangle(collisionBounds, Color.Aquamarine);
        }

        /// <summary>
        /// Ignores the source rectangle; subclasses that need it override this overload.
        /// </summary>
        public virtual bool Hurt(int damage, Rectangle source, int invulTime = 0)
        {
            return Hurt(damage, invulTime);
        }

        /// <summary>
        /// The base version applies no damage and reports success; enemies override it.
        /// </summary>
        public virtual bool Hurt (int damage, int invulTime = 0)
        {
            return true;
        }

        public void DropOnlyHearts()
        {
            onlyDropHealth = true;
            NoDrop = false;
        }

        public override void OnDestroy()
        {
            if (onDeathSwitch != "")
                SwitchManager.local.SetSwitch(onDeathSwitch, true);
            
            // The drop roll and the kill count run on every destruction.
            CalculateDrops();
            Save.StageSave.saveInfo.enemiesKilled++;
            // The achievements fire on exactly the 100th and the 200th kill recorded in the stage
            // save.
            if (Save.StageSave.saveInfo.enemiesKilled == 100)
            {
                AchievementSystem.Achieve(27);
            }
            else if(Save.StageSave.saveInfo.enemiesKilled == 200)
            {
                AchievementSystem.Achieve(26);
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Clears invulTime so invulnerability cannot block the 2000-damage hit. A crush from any
        /// direction except DOWN also hides the enemy, which then moves to layer 1.
        /// </summary>
        public override void OnCrushed(Facing direction)
        {
            invulTime = 0;
            Hurt(2000);
            collidesWithSolid = false;
            Velocity = Vector2.Zero;
            ApplyGravity = false;
            if (direction != Facing.DOWN)
                visible = false;

            Sandbox.Self.MoveObjectToLayer(this, 1);
            base.OnCrushed(direction);
        }

        public virtual string CalculateDrops()
        {
            // NoDrop blocks every drop unless onlyDropHealth is set, in which case only the heart
            // check below runs.
            if (NoDrop && !onlyDropHealth) return string.Empty;
            float roll = RNG.NextFloat();
            float coinChance = goldDropChance;
            float healthChance = healthDropChance;
            // Below a quarter of max HP the heart chance rises by 0.20; for example, 3 of 16 HP
            // gives 0.1875, so the default 0.2 becomes 0.4.
            bool lowHealth = ((float)Sandbox.Self.hero.currentHP / (float)Sandbox.Self.hero.maxHP) < 0.25f;
            healthChance += lowHealth ? 0.20f : 0f;
            Console.WriteLine("Roll: " + roll.ToString());
            Console.WriteLine("health chance: " + healthChance.ToString());
            if (onlyDropHealth)
            {
                if (roll < healthChance)
                {
                    Engine.Music.ScriptedEvents.DroppedItemEvent.DroppedItem();
                    HealthDrop heart = new HealthDrop();
                    heart.Position = collisionBounds.Center.ToVector2();
                    heart.Velocity = RNG.NextVector2(-1.5f, 1.5f, -2.5f, -1.5f);
                    Sandbox.Self.AddObject(heart);
                    return "Heart";
                }
                else
                    return string.Empty;
            }
            // The drop event fires whenever the roll falls inside the combined band, before the
            // branches below choose the item.
            if (roll < this.goldDropChance + this.energyDropChance + healthChance + this.cardDropChance)
            {
                Engine.Music.ScriptedEvents.DroppedItemEvent.DroppedItem();
            }
            // The bands stack in the order gold, energy, heart, card. With the defaults, a roll of
            // 0.3 gives gold, 0.6 gives a heart (the band from 0.5 up to 0.7) and 0.8 gives
            // nothing.
            if (roll < coinChance)
            {
                // Splits the value greedily into 25s, 10s and 1s: 37 gives one 25 coin, one 10
                // coin and two 1 coins.
                int value = (int)averageGoldDrop;
                while (value >= 25)
                {
                    SpawnCoins(25);
                    value -= 25;
                }
                while (value >= 10)
                {
                    SpawnCoins(10);
                    value -= 10;
                }
                while (value > 0)
                {
                    SpawnCoins(1);
                    value--;
                }
                return "Gold";
            }

            coinChance += this.energyDropChance;
            if (roll < coinChance)
            {
                EnergyDrop energy = new EnergyDrop();
                energy.Position = collisionBounds.Center.ToVector2();
                energy.Velocity = RNG.NextVector2(-1.5f, 1.5f, -2.5f, -1.5f);
                Sandbox.Self.AddObject(energy);
                return "Energy";
            }

            coinChance += healthChance;
            if (roll < coinChance)
            {
                HealthDrop heart = new HealthDrop();
                heart.Position = collisionBounds.Center.ToVector2();
                heart.Velocity = RNG.NextVector2(-1.5f, 1.5f, -2.5f, -1.5f);
                Sandbox.Self.AddObject(heart);
                return "Heart";
            }
            
            coinChance += this.cardDropChance;
            if(roll < coinChance)
            {
                Card card = new Card(collisionBounds.Center.ToVector2(), this.GetType().Name);
                Sandbox.Self.AddObject(card);
                return "Card";
            }
            return "NoDrop";
        }

        /// <summary>
        /// Values 25 and 10 get their own gem codes; any other value uses an empty code.
        /// </summary>
        void SpawnCoins(int value)
        {
            string gemOrder = "";
            if (value == 25)
                gemOrder = "G";
            if (value == 10)
                gemOrder = "M";
            Coin coin = new Coin(true, gemOrder);
            coin.Position = collisionBounds.Center.ToVector2();
            coin.Velocity = RNG.NextVector2(-2.5f, 2.5f, -5f, -2.5f);
            Sandbox.Self.AddObject(coin);
        }

        /// <summary>
        /// Sets onDamageSwitch even when the hit is refused, then returns the result of the hero's
        /// own Hurt.
        /// </summary>
        public virtual bool DamageHero(int damage, Hero hero)
        {
            if (onDamageSwitch != "")
                SwitchManager.local.SetSwitch(onDamageSwitch, true);
            return hero.Hurt(damage, collisionBounds, true, false, 1f, "", false, false);
        }

        /// <summary>
        /// Pairs a state name with the action that Enemy.Update runs for it each frame through
        /// currentState.
        /// </summary>
        protected class EnemyState
        {
            public string name;
            System.Action UpdateMethod;

            public EnemyState (string name, System.Action UpdateMethod)
            {
                this.name = name;
                this.UpdateMethod = UpdateMethod;
            }

            public void Update()
            {
                UpdateMethod.Invoke();
            }
        }
    }
}
