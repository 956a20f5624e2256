using System;
using System.Collections.Generic;
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.Consumables.Buffs;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static MelneTia.Core.KeyAction;

namespace MelneTia.Objects
{
    // O jogador. Cada estado tem um metodo de Update e uma animacao de mesmo nome na folha da skin (heroi.txt)
    partial class Hero : AnimatedDynamicObject
    {
        public class HeroState
        {
            public string name;
            Action UpdateMethod;

            public HeroState(string name, Action UpdateMethod)
            {
                this.name = name;
                this.UpdateMethod = UpdateMethod;
            }

            public void Update()
            {
                UpdateMethod.Invoke();
            }
        }

        public enum StatusEffect
        {
            NONE,
            POISON
        }

        const float WalkSpeed = 2.2f;
        const float JumpSpeed = 6.2f;
        const float DashSpeed = 6f;
        const float ClimbSpeed = 1.5f;
        const float SwimSpeed = 1.6f;
        const int ChargeTime = 40;
        const int BigChargeTime = 100;

        Dictionary<string, HeroState> states = new Dictionary<string, HeroState>(StringComparer.OrdinalIgnoreCase);
        TextureReader txReader;
        public HeroState currentState;
        public bool stateChanged;
        int stateTimer;

        public int currentHP, maxHP;
        public float energy;
        public int maxEnergy;
        public int CurrentAir, MaxAir = 600;
        public int getAir;

        public Queue<bool> heroOnGroundInThePast = new Queue<bool>();
        Vector2 lastGroundPosition;
        bool minecartRespawn;

        public List<Rectangle> swordBounds = new List<Rectangle>();
        public Rectangle shieldBounds;
        List<Object2D> hitObjects = new List<Object2D>();
        bool comboQueued;
        int attackCharge;

        public float damageDealtFactor = 1f, damageTakenFactor = 1f, movespeedModifier = 1f;
        public bool IgnoreHeroBlink;
        public int InvulCounter, EtherealCounter, StunCounter;
        bool cutsceneInvul;
        public StatusEffect statusEffect = StatusEffect.NONE;
        public int poisonCounter;
        public bool slowed, sliding, onIce;
        public List<Buff> buffList = new List<Buff>();

        public Hookshot HookshotInstance;
        int hookshotCooldown, dashCooldown;

        public bool heroInMinecart, fakingDeath;
        public Item collectingItem;
        public SpriteEffects PreCollectingItemOrientation;

        public bool isShieldUpgradeAvaible, isDashAvaible, isBoomerangAvaible, isAirHookshotUpgradeAvaiable,
            isDoubleJumpAvaible, isInvisibilityPotionAvaible, isHookshotAvaible, isFireBallAvaible;
        public bool canDoubleJump, CanAirDash, canAttack = true;
        bool jumped;
        public bool hitAnEnemy, defendedProjectile;
        public bool firstItemSelected = true;

        bool talkUntilUnlock;

        public Hero() : base(null, null)
        {
            Skin skin = SkinManager.GetCurrentSkin();
            animation = new Animation(skin.MainTexture);
            txReader = skin.TextureReader();
            Animation.LoopType loop = Animation.LoopType.InfiniteLoop, once = Animation.LoopType.FixedLastFrame;

            AddState("idle", UpdateGround, 6, 8, loop);
            AddState("idle_almost_fall", UpdateGround, 4, 8, loop);
            AddState("walk", UpdateGround, 6, 6, loop);
            AddState("take_cover", UpdateGround, 2, 6, once);
            AddState("pushing", UpdateGround, 6, 8, loop);
            AddState("jump", UpdateJump, 2, 6, once);
            AddState("falling", UpdateJump, 2, 6, loop);
            AddState("attack", UpdateAttack, 4, 4, once);
            AddState("attack2", UpdateAttack, 4, 4, once);
            AddState("attack3", UpdateAttack, 5, 4, once);
            AddState("fire_charge", UpdateFireCharge, 4, 4, loop);
            AddState("fire_shot", UpdateOneShot, 4, 4, once);
            AddState("defense", UpdateDefense, 1, 6, loop);
            AddState("defense_up", UpdateDefense, 1, 6, loop);
            AddState("dash", UpdateDash, 3, 4, loop);
            AddState("hookshot", UpdateHookshot, 2, 6, once);
            AddState("hookshot_retracting", UpdateHookshot, 2, 6, loop);
            AddState("crossbow", UpdateOneShot, 4, 4, once);
            AddState("stairs", UpdateStairs, 1, 6, loop);
            AddState("stairs_move", UpdateStairs, 4, 8, loop);
            AddState("swimming", UpdateSwimming, 4, 8, loop);
            AddState("respirando", UpdateRespirando, 4, 8, loop);
            AddState("slide", UpdateSlide, 2, 6, loop);
            AddState("hurt", UpdateHurt, 2, 6, once);
            AddState("stun", UpdateStun, 4, 6, loop);
            AddState("morte", UpdateMorte, 6, 8, once);
            AddState("talk", UpdateTalk, 4, 8, loop);
            AddState("collectingItem", UpdateCollecting, 3, 8, once);
            AddState("openingChest", UpdateOneShot, 6, 6, once);
            AddState("walkingIn", UpdateDoor, 6, 8, once);
            AddState("walkingOut", UpdateDoor, 6, 8, once);
            AddState("idle_locked", UpdateStill, 6, 8, loop);
            AddState("victory", UpdateOneShot, 6, 6, once);
            AddState("idle_piscada", UpdateOneShot, 4, 8, once);
            AddState("aterrisagem", UpdateOneShot, 4, 8, once);
            AddState("assustado2", UpdateOneShot, 4, 8, once);
            AddState("olhando_maos", UpdateOneShot, 4, 8, once);
            AddState("desoladoOut", UpdateOneShot, 4, 8, once);
            foreach (string cutsceneState in new[] { "idle_batendo_pe", "idle_com_frio_cut", "walk_com_frio", "negando_frio",
                "assustado3", "assustado_nave", "confuso", "cutscene-raiva", "cutscene-apatico", "cutscene-sorrindo",
                "cutscene-olhosFechadosComRaiva", "andando_cabisbaixo_direita", "andando_cabisbaixo_cutscene", "cabisbaixo_parado",
                "olhandoCima", "olhando_maos_first_frame", "caindo_de_alto", "hurt2", "hurtToFall",
                "dormindo", "desoladoIn", "startFlutuando", "collectingItem_cutscene" })
            {
                AddState(cutsceneState, UpdateCutscenePose, 4, 8, loop);
            }
            AddState("cuddling", UpdateStill, 4, 8, loop);
            AddState("super_heroi_frente", UpdateStill, 3, 6, loop);
            animation.AddAnimationC("ded", txReader.GetTxCoords("ded"), 1, 6, once);

            SaveInfo info = Save.StageSave.saveInfo;
            maxHP = currentHP = info.fullHearts * 4;
            maxEnergy = info.fullEnergyCells;
            energy = maxEnergy;
            CurrentAir = MaxAir;
            isShieldUpgradeAvaible = info.hasShieldUpgrade;
            isDashAvaible = info.hasDash;
            isBoomerangAvaible = info.hasCrossbow;
            isAirHookshotUpgradeAvaiable = info.hasAirHookshotUpgrade;
            isDoubleJumpAvaible = info.hasDoubleJump;
            isInvisibilityPotionAvaible = info.hasInvisPot;
            isHookshotAvaible = info.hasHookshot;
            isFireBallAvaible = info.hasFireball;

            collidesWithSolid = true;
            SoundManager.CreateSound("hurtHero", "Content/Sound/heroi/hurtHero.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("heroJump", "Content/Sound/heroi/jump.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("heroSword", "Content/Sound/heroi/sword.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("shieldBlock", "Content/Sound/heroi/shieldBlock.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            ChangeState("idle");
        }

        void AddState(string name, Action update, int frames, int frameDuration, Animation.LoopType loop)
        {
            states.Add(name, new HeroState(name, update));
            animation.AddAnimationC(name, txReader.GetTxCoords(name), frames, frameDuration, loop);
        }

        // Escada, dash e o puxao do gancho desligam a gravidade; ela volta quando o estado acaba
        static bool SuspendsGravity(string state)
        {
            return state.StartsWith("stairs") || state == "dash" || state == "hookshot_retracting";
        }

        public void ChangeState(string name, bool forceChange = false)
        {
            HeroState next = states[name];
            if (next != currentState || forceChange)
            {
                if (currentState != null && SuspendsGravity(currentState.name) && !SuspendsGravity(next.name))
                {
                    ApplyGravity = true;
                    ignoresSemiSolid = false;
                }
                stateChanged = true;
                stateTimer = 0;
            }
            currentState = next;
            animation.SetAnimation(next.name, forceChange);
        }

        public override void Update(GameTime gameTime)
        {
            stateChanged = false;
            hitAnEnemy = false;
            defendedProjectile = false;
            swordBounds.Clear();
            shieldBounds = Rectangle.Empty;

            UpdateCounters();
            ethereal = EtherealCounter > 0;

            bool onGround = OnGround;
            heroOnGroundInThePast.Enqueue(onGround);
            while (heroOnGroundInThePast.Count > 6)
                heroOnGroundInThePast.Dequeue();
            if (onGround && !minecartRespawn && !heroOnGroundInThePast.Contains(false) && onSolidGround)
                lastGroundPosition = Position;
            onIce = onGround && Sandbox.Self.PointCastIce(new Point(collisionBounds.Center.X, collisionBounds.Bottom + 2));

            if (currentHP <= 0 && currentState.name != "morte" && !fakingDeath)
                Die();

            currentState.Update();
            stateTimer++;
            attackCharge = Down(Command.ATTACK) ? attackCharge + 1 : 0;

            if (HookshotInstance != null)
            {
                HookshotInstance.Update(Position);
                if (HookshotInstance != null && HookshotInstance.Kill)
                    KillHookshot();
            }

            UpdateAir();
            currentHP = Math.Min(currentHP, maxHP);
            energy = MathHelper.Clamp(energy, 0, maxEnergy);

            base.Update(gameTime);
            slowed = false;
            sliding = false;
        }

        void UpdateCounters()
        {
            if (InvulCounter > 0) InvulCounter--;
            if (EtherealCounter > 0) EtherealCounter--;
            if (StunCounter > 0) StunCounter--;
            if (hookshotCooldown > 0) hookshotCooldown--;
            if (dashCooldown > 0) dashCooldown--;
            if (getAir > 0) getAir--;

            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].UpdateBuff();
                if (buffList[i].isFinished)
                {
                    buffList[i].OnBuffEnd();
                    buffList.RemoveAt(i--);
                }
            }

            if (statusEffect == StatusEffect.POISON)
            {
                poisonCounter--;
                if (poisonCounter % 60 == 0 && currentHP > 1)
                    currentHP--;
                if (poisonCounter <= 0)
                    statusEffect = StatusEffect.NONE;
            }
        }

        // O ar so acaba com a cabeca dentro d'agua; sem ar o heroi se machuca a cada fim de invulnerabilidade
        void UpdateAir()
        {
            if (Sandbox.Self.PointCastWater(new Point(collisionBounds.Center.X, collisionBounds.Top)))
            {
                if (CurrentAir > 0)
                    CurrentAir--;
                else
                    Hurt(2, Rectangle.Empty, false, true);
            }
            else
                CurrentAir = Math.Min(MaxAir, CurrentAir + 5);
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle((int)Position.X - 10, (int)Position.Y - 17, 20, 38);
        }

        public bool Hurt(int damage, Rectangle source, bool knockback = true, bool ignoreShield = false, float knockbackFactor = 1f, string type = "", bool ignoreEthereal = false, bool ignoreInvul = false)
        {
            if (currentHP <= 0)
                return false;
            if (!ignoreInvul && (InvulCounter > 0 || cutsceneInvul))
                return false;
            if (ethereal && !ignoreEthereal)
                return false;
            if (!ignoreShield && BlockedByShield(source))
            {
                SoundManager.PlaySound("shieldBlock", false, ChannelGroupManager.SceneFX).setVolume(0.4f);
                Velocity.X = -FacingDir * 1.5f * knockbackFactor;
                return false;
            }

            currentHP -= (int)Math.Ceiling(damage * damageTakenFactor);
            SoundManager.PlaySound("hurtHero", false, ChannelGroupManager.SceneFX);
            Controller.VibrateController(0.3f);
            if (HookshotInstance != null)
                KillHookshot();
            if (currentHP <= 0)
            {
                currentHP = 0;
                Die();
                return true;
            }

            InvulCounter = 90;
            if (type == "shock")
            {
                StunCounter = 40;
                Velocity.X = 0;
                ChangeState("stun", true);
            }
            else if (knockback)
            {
                int away = source == Rectangle.Empty ? -FacingDir : (source.Center.X > collisionBounds.Center.X ? -1 : 1);
                Velocity = new Vector2(away * 2.5f, -3f) * knockbackFactor;
                ChangeState("hurt", true);
            }
            return true;
        }

        void Die()
        {
            HookshotInstance = null;
            statusEffect = StatusEffect.NONE;
            Velocity.X = 0;
            ChangeState("morte", true);
            ApplyGravity = true;
            Sandbox.Self.AddObject(new DedSword(this));
        }

        public bool BlockedByShield(Rectangle source)
        {
            if (shieldBounds == Rectangle.Empty || source == Rectangle.Empty)
                return false;
            if (source.Intersects(shieldBounds))
                return true;
            if (currentState.name == "defense_up")
                return source.Center.Y < collisionBounds.Top;
            return animation.flippedHorizontally ? source.Center.X < collisionBounds.Center.X : source.Center.X > collisionBounds.Center.X;
        }

        public override void OnCollide(Object2D otherObject)
        {
            Projectile projectile = otherObject as Projectile;
            if (projectile != null && currentHP > 0 && !projectile.ignoredTypes.Contains(typeof(Hero)))
            {
                if (BlockedByShield(projectile.collisionBounds))
                {
                    defendedProjectile = true;
                    projectile.OnCollideShield(this);
                }
                else if (!ethereal)
                    projectile.OnCollideHero(this);
            }
            base.OnCollide(otherObject);
        }

        public void BlinkHero(int frames)
        {
            InvulCounter = frames;
        }

        public void SetCutsceneInvul(bool invul)
        {
            cutsceneInvul = invul;
        }

        public void LockHero()
        {
            ChangeState("idle_locked");
        }

        public void UnlockHero()
        {
            talkUntilUnlock = false;
            if (currentHP > 0 && (currentState.name == "idle_locked" || currentState.name == "talk"))
                ChangeState("idle");
        }

        // waitForUnlock: a conversa so acaba quando o NPC chama UnlockHero
        public void TalkToNPC(bool waitForUnlock)
        {
            talkUntilUnlock = waitForUnlock;
            Velocity.X = 0;
            ChangeState("talk");
        }

        public void VerifyOnWater()
        {
            if (currentHP > 0 && IsFree())
                ChangeState("swimming");
        }

        public void SetMinecartRespawn(bool respawn)
        {
            minecartRespawn = respawn;
        }

        public void MoveHeroToLastGroundPosition()
        {
            Position = lastGroundPosition;
            Velocity = Vector2.Zero;
        }

        public void ByPassLasyGroundPosition(Vector2 position)
        {
            lastGroundPosition = position;
        }

        public void SetHookshotCooldown(int frames)
        {
            hookshotCooldown = frames;
        }

        public void hookshotCollidedSolid()
        {
            ChangeState("hookshot_retracting");
            ApplyGravity = false;
        }

        public void KillHookshot()
        {
            HookshotInstance = null;
            EndHookshot();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (HookshotInstance != null)
                HookshotInstance.Draw(spriteBatch);
            if (!visible)
                return;
            float alpha = animation.alpha;
            if (InvulCounter > 0 && !IgnoreHeroBlink && CutSceneManager.HeroCanBlink && InvulCounter % 6 < 3)
                animation.alpha *= 0.3f;
            if (ethereal)
                animation.alpha *= 0.5f;
            animation.drawColor = color;
            base.Draw(spriteBatch);
            animation.alpha = alpha;
        }
    }
}
