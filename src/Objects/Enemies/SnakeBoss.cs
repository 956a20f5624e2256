/*
 * Runs a snake boss fight as a named-state machine. Each state's update delegate runs every frame,
 * and animation finish callbacks move the fight to the next state. After activation the boss
 * idles, then cycles through fire rain, a burrowing charge, and a frontal fireball that leads to
 * an open mouth. In the non-carnival variant, a hero fireball that enters the mouth is swallowed,
 * which opens a vulnerable window where sword hits count. Below half HP the boss turns red,
 * charges three times instead of once and repeats the fire rain. In the carnival variant, damage
 * goes through Hurt and is mirrored to the shared CarnivalSnakesBoss.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using OldSpriterImplementation.Monogame;
using MelneTia.Core;
using MelneTia.Core.Utils;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Music;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using MelneTia.src.Engine;
using Particles = MelneTia.Engine.Core.Particles;

namespace MelneTia.Objects.Enemies;

/// <summary>
/// Boss enemy whose states share the animation names used by ChangeState, so registering a state
/// and its animation callback under the same name is what wires each phase together.
/// </summary>
internal class SnakeBoss : Enemy, MelneTia.Objects.Bosses.IHealthBar
{
    private Effect redSkin;

    /// <summary>
    /// The constructor overwrites this default by checking whether Sandbox.Self.nextWorld is 11.
    /// </summary>
    private bool _isCarnival = true;

    private ShadedAnimator animation;

    /// <summary>
    /// Starts one below maxHP; SetHP keeps the same offset.
    /// </summary>
    private float HP = 799f;

    private float maxHP = 800f;

    private bool fireballSpat;

    private bool _flipHorizontal;

    private bool sparkled;

    private List<Effect> effectList = [];

    /// <summary>
    /// Reused buffer for the single "collision_bound" box, so no array is allocated each frame.
    /// </summary>
    private Rectangle[] _collisionBoundsRects = new Rectangle[1];

    /// <summary>
    /// Reused buffer for up to eight "hurt" boxes, shared by the hero-damage and snake-damage
    /// checks.
    /// </summary>
    private Rectangle[] _hurtBoundsRects = new Rectangle[8];

    private bool activated;

    private bool unburrowedParticles;

    /// <summary>
    /// Ramps from 0 toward 1 by 0.01 per update once isPissed holds, so the red skin reaches full
    /// strength after 100 updates.
    /// </summary>
    private float colorizeFactor = 0f;

    private int tailAttackCooldown;

    /// <summary>
    /// Counts idle loops before the next attack; an attack starts only after the count exceeds 2,
    /// and fire rain sets it to -2 to lengthen the pause.
    /// </summary>
    private int finishIdleTimes;

    private int fireballsShot;

    private int openMouthLoops;

    private int vulnerableLoops;

    private int fireballCycles;

    /// <summary>
    /// Amplified sword damage taken during the current "fraqueza" window; reaching 200 ends the
    /// window early.
    /// </summary>
    private int vulnDamageTaken;

    /// <summary>
    /// Holds the attack just used; its default FIREBALL_FRONT makes fire rain the first attack.
    /// </summary>
    private SnakeAttack lastAttack;

    /// <summary>
    /// Static, so it is reset to true by each new boss and cleared whenever the hero takes a hit
    /// from the snake.
    /// </summary>
    public static bool willEarnAchievement;

    private CarnivalSnakesBoss _carnivalSnakesBoss;

    private bool _playedPissed = false;

    /// <summary>
    /// Frames left to pause at an arena edge before the next underground charge starts.
    /// </summary>
    public int counterChangeDirection;

    private int counterCharges;

    public bool charging;

    private int counterReturnSurface;

    /// <summary>
    /// Cached shader parameters so Draw can set values without a string lookup each frame.
    /// </summary>
    private readonly EffectParameter _effectFactor;
    private readonly EffectParameter _effectAddedBrightness;
    private readonly EffectParameter _tintEffectColor;

    public FMOD.Channel bossMusic;

    private FMOD.Channel _bossHiss;
    private float _bossHissVolume;

    /// <summary>
    /// Always set through this property: the setter mirrors the sprite through ScaleX, and true
    /// also means charges go toward positive X.
    /// </summary>
    private bool flipHorizontal
    {
        get => _flipHorizontal;
        set
        {
            _flipHorizontal = value;
            animation.ScaleX = value ? -1 : 1;
        }
    }

    /// <summary>
    /// With maxHP 800 this holds from HP 400 downward.
    /// </summary>
    private bool isPissed => HP <= (float)maxHP / 2f;

    /// <summary>
    /// Number of underground sweeps per burrow attack: one normally, three once isPissed holds.
    /// </summary>
    private int chargeAmount
    {
        get
        {
            if (!isPissed)
            {
                return 1;
            }
            return 3;
        }
    }

    /// <summary>
    /// Runs only before activation, so the same ActionTimer setup cannot be queued twice. ShowCobra
    /// runs after the 120 delay, and meanwhile "inicio2" sprays debris each frame.
    /// </summary>
    public override void Trigger()
    {
        if (!activated)
        {
            ActionTimer actionTimer = new(120, ShowCobra, destroy: false);
            Sandbox.Self.cameraManager.ShakeCamera(138, 2f, false, true);
            Controller.VibrateController(30f, 30f);
            ChangeState("inicio2");
            base.Trigger();
        }
    }

    /// <summary>
    /// The health bar HUD part is added only outside the carnival.
    /// </summary>
    private void AddHud()
    {
        if (!_isCarnival)
        {
            Sandbox.Self.hud.hudParts.Add(new MelneTia.HUD.BossHealthBar(this));
        }
    }

    /// <summary>
    /// Loops the boss theme between 14400 and 52800 ms; UpdateDeath later turns looping off and
    /// jumps to 52800 so the track plays out from the loop end.
    /// </summary>
    private void ShowCobra()
    {
        new ActionTimer(800, AddHud, false);
        activated = true;
        ChangeState("aparecendo");
        ChannelGroupManager.SceneMusic.stop();
        SoundManager.soundList["bossTheme"].setLoopPoints(14400u, FMOD.TIMEUNIT.MS, 52800u, FMOD.TIMEUNIT.MS);
        bossMusic = SoundManager.PlaySound("bossTheme", false, ChannelGroupManager.SceneMusic);
        DisconectedMelodyEventManager.PlayDisconectedEvent("boss1Start", ChannelGroupManager.MusicVoices);
        Sandbox.Self.GetObjectByName<Object2D>("Wall2").Trigger();
    }

    /// <summary>
    /// Carnival entry point: activates and plays the appearance with no timer, music, HUD or wall
    /// trigger.
    /// </summary>
    public void ShowCarnivalCobra()
    {
        activated = true;
        ChangeState("aparecendo");
    }

    /// <summary>
    /// Takes the first CarnivalSnakesBoss in the scene, so in carnival mode one must already exist
    /// before Initialize.
    /// </summary>
    public override void Initialize()
    {
        if (_isCarnival)
        {
            _carnivalSnakesBoss = Sandbox.Self.GetObjects<CarnivalSnakesBoss>()[0];
        }
        base.Initialize();
    }

    public SnakeBoss(bool isCarnival = false) : base(null, null)
    {
        willEarnAchievement = true;
        if (Sandbox.Self.nextWorld == 11)
        {
            _isCarnival = true;
        }
        else
        {
            _isCarnival = false;
        }

        // The red-skin shader gets a fixed tint and a six-entry palette here; only its factor and
        // brightness change per frame in VerifyShaders.
        redSkin = Loader.Load<Effect>("Shaders/Gorillize");
        redSkin.Parameters["tintColor"].SetValue(new Color(255, 58, 58).ToVector4());
        redSkin.Parameters["colors"].SetValue(InitializeColors());

        _effectFactor = redSkin.Parameters["factor"];
        _effectAddedBrightness = redSkin.Parameters["addedBrightness"];
        _tintEffectColor = ShaderManager.tintEffect.Parameters["tintColor"];

        if (_isCarnival)
            animation = new ShadedAnimator("Content/Enemies/DLC_BEACH/bossSnake/Queen_Serpent.scml", "Enemies/DLC_BEACH/bossSnake");
        else
            animation = new ShadedAnimator("Content/Enemies/bossSnake/Queen_Serpent.scml", "Enemies/bossSnake");

        // Keeps the animation anchored to the boss position; Update and CalculateCollisionBounds
        // refresh this every frame.
        animation.CharLocation = Position;

        // States with empty delegates do nothing per frame and are left only through their
        // animation finish callbacks.
        AddState("aparecendo", UpdateAppearing);
        AddState("idle", UpdateIdle);
        AddState("rabada", UpdateTailAttack);
        AddState("bola de fogo cima", UpdateFireRain);
        AddState("enterrando", UpdateBurrow);
        AddState("desenterrando", UpdateUnburrow);
        AddState("abaixo da terra", UpdateBurrowMove);
        AddState("bola de fogo", UpdateSpitFireball);
        AddState("boca aberta", UpdateOpenMouth);
        AddState("boca aberta_return", delegate { });
        AddState("engolindo bola de fogo", UpdateSwallow);
        AddState("fraqueza", UpdateVulnerable);
        AddState("fraqueza_levantando", delegate { });
        // Entered with the animation left unchanged, so the underground animation keeps playing
        // while UpdateBurrowReturn counts down.
        AddState("abaixo da terra return", UpdateBurrowReturn);
        AddState("inicio", delegate { });
        AddState("inicio2", delegate
        {
            // One debris particle per frame while the ground shakes before the boss appears, using
            // the same recipe as the appear and unburrow bursts.
            Vector2 pos = RNG.NextVector2(collisionBounds);
            pos.X -= 16;
            Particle p = new(Loader.LoadTexture($"{GetPath()}/debris{RNG.NextInt(1, 5)}"), pos)
            {
                velocity =
                {
                    Y = RNG.NextFloat(-4, -2),
                    X = RNG.NextFloat(-3.5f, 3.5f)
                },
                alphaDecay = 0.0025f,
                angle = RNG.NextFloat(0, MathHelper.TwoPi),
                acceleration = new Vector2
                {
                    X = 0,
                    Y = 0
                }
            };
            // Set after the initializer because the initializer cannot read the new particle's
            // velocity. Horizontal drag is 2% of the launch speed plus 0.15 downward; for example,
            // X velocity 3 gives X acceleration -0.06.
            p.acceleration = new Vector2
            {
                X = p.velocity.X * -0.02f,
                Y = 0.15f
            };
            // About half the particles get a small spin; the rest keep rotation 0.
            p.rotation = RNG.NextInt(0, 2) == 0 ? RNG.NextFloat(-0.2f, 0.2f) : 0;
            Sandbox.Self.particleLayers[RNG.NextInt(1, 4)].AddSimpleParticle(p);
        });
        AddState("morte", UpdateDeath);

        animation.AddFinishCallback("aparecendo", OnFinishAppear);
        animation.AddFinishCallback("idle", OnFinishIdle);
        animation.AddFinishCallback("rabada", OnFinishTailAttack);
        animation.AddFinishCallback("bola de fogo cima", OnFinishFireRain);
        animation.AddFinishCallback("enterrando", OnFinishBurrow);
        animation.AddFinishCallback("bola de fogo", OnFinishSpitFireball);
        animation.AddFinishCallback("boca aberta", OnFinishOpenMouth);
        animation.AddFinishCallback("boca aberta_return", OnFinishOpenMouthReturn);
        animation.AddFinishCallback("engolindo bola de fogo", OnFinishSwallow);
        animation.AddFinishCallback("fraqueza", OnFinishVulnerable);
        animation.AddFinishCallback("fraqueza_levantando", OnFinishVulnerableReturn);
        animation.AddFinishCallback("desenterrando", OnFinishUnburrow);
        animation.AddFinishCallback("morte", OnFinishDeath);

        // Collides with solids but not semi-solid platforms, and is not itself solid to others.
        collidesWithSolid = true;
        ignoresSemiSolid = true;
        isSolid = false;
        // Starts hidden in "inicio"; Draw keeps alpha at 0 until activated.
        ChangeState("inicio");
        flipHorizontal = false;
        InitializeGroundBlocks();

        spriteLayer = 1;
        // The boss theme exists only outside the carnival, matching ShowCobra, the only method
        // here that plays it.
        if (!_isCarnival)
        {
            SoundManager.CreateSound("bossTheme", "Content/Music/All/boss.ogg",
                FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
        }


        DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("boss1Start",
            $"Content/Sound/Level 1/boss1Start{LanguageManager.GetCurrentLanguagePrefix()}.ogg");

        SoundManager.CreateSound("boss_hiss", "Content/Sound/Level 1/Pre_boss_snake_hiss.ogg",
            FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);


        // The hiss starts looping as soon as the boss is built; Update fades it out once the boss
        // is activated.
        _bossHiss = SoundManager.PlaySceneSoundFX("boss_hiss", false);
        _bossHissVolume = 0.65f;
        _bossHiss.setVolume(_bossHissVolume);
    }

    /// <summary>
    /// Resets HP to one below the new maximum, which also moves the isPissed threshold to half of
    /// value.
    /// </summary>
    public void SetHP(int value)
    {
        maxHP = value;
        HP = maxHP - 1;
    }

    public string GetPath()
    {
        if (_isCarnival)
            return "Enemies/DLC_BEACH/bossSnake";

        return "Enemies/bossSnake";
    }

    /// <summary>
    /// Lays 18 ground blocks 32 units apart at Y 352, from X 752 to 1296.
    /// </summary>
    private void InitializeGroundBlocks()
    {
        for (int i = 0; i < 18; i++)
        {
            GroundBlock ground = new(new Vector2(752 + 32 * i, 352), this);
            Sandbox.Self.AddObject(ground);
        }
    }

    /// <summary>
    /// Six palette colors converted from 0–255 channels to the 0–1 range the shader expects; the
    /// last three are equal.
    /// </summary>
    private static Vector4[] InitializeColors()
    {
        var vec4S = new Vector4[6];
        vec4S[0] = new Vector4(131f, 239f, 124f, 255f) / 255;
        vec4S[1] = new Vector4(67f, 207f, 92f, 255f) / 255;
        vec4S[2] = new Vector4(40f, 118f, 83f, 255f) / 255;
        vec4S[3] = new Vector4(0f, 55f, 53f, 255f) / 255;
        vec4S[4] = new Vector4(0f, 55f, 53f, 255f) / 255;
        vec4S[5] = new Vector4(0f, 55f, 53f, 255f) / 255;
        var array3 = vec4S;
        return array3;
    }

    /// <summary>
    /// Order matters: the hurt checks and the pissed ramp read the state from the previous frame
    /// before base.Update advances it.
    /// </summary>
    public override void Update(GameTime gameTime)
    {
        animation.CharLocation = Position;

        if (activated && _bossHissVolume > 0)
        {
            // Fades the hiss by 1/120 per update, so starting from 0.65 it reaches zero after 78
            // updates and is stopped.
            _bossHissVolume -= .0083333340f;
            _bossHiss.setVolume(_bossHissVolume);

            if (_bossHissVolume <= 0)
            {
                _bossHiss.stop();
            }
        }

        VerifyHurtHero();
        VerifyHurtSnake();
        VerifyIsPissed();
        base.Update(gameTime);
        // While standing on solid ground, downward speed is cancelled and its amount taken back
        // off Y.
        if (onSolidGround && Velocity.Y > 0f)
        {
            Position.Y -= Velocity.Y;
            Velocity.Y = 0f;
        }
    }

    /// <summary>
    /// Switches the per-frame delegate; with changeAmation false the current animation keeps
    /// playing.
    /// </summary>
    public override void ChangeState(string state, bool changeAmation = true)
    {
        currentState = states[state];
        if (changeAmation)
        {
            animation.Play(state);
        }
        stateChanged = true;
    }

    /// <summary>
    /// Bounds follow the animation's "collision_bound" box; a frame without that box keeps the
    /// previous bounds.
    /// </summary>
    public override void CalculateCollisionBounds()
    {
        animation.CharLocation = Position;
        int rectangles = animation.GetRectangles("collision_bound", _collisionBoundsRects);
        if (rectangles > 0)
        {
            collisionBounds = _collisionBoundsRects[0];
        }
    }

    /// <summary>
    /// Damages the hero once per frame at most. Hurt boxes lying entirely inside "ignoreHeroDamage"
    /// are skipped, and the tail attack doubles the knockback factor.
    /// </summary>
    private void VerifyHurtHero()
    {
        if (!activated)
        {
            return;
        }
        int rectangles = animation.GetRectangles("hurt", _hurtBoundsRects);
        Rectangle? rectangle = animation.GetRectangle("ignoreHeroDamage");
        for (int i = 0; i < rectangles; i++)
        {
            Rectangle rectangle2 = _hurtBoundsRects[i];
            if (!rectangle2.Intersects(Sandbox.Self.hero.collisionBounds))
            {
                continue;
            }
            if (rectangle.HasValue)
            {
                Rectangle value = rectangle.Value;
                if (value.Contains(rectangle2))
                {
                    continue;
                }
            }
            float factor = 1f;
            if (currentState.name == "rabada")
            {
                factor = 2f;
            }
            bool num = Sandbox.Self.hero.Hurt(2, collisionBounds, knockback: true, ignoreShield: false, factor);
            // A hit that lands, as reported by Hero.Hurt, forfeits the no-damage achievement.
            if (num)
            {
                willEarnAchievement = false;
            }
            break;
        }
    }

    /// <summary>
    /// Used only in the carnival and only while active, alive and not invulnerable; other hits go
    /// through VerifyHurtSnake.
    /// </summary>
    public override bool Hurt(int damage, int invulTime = 0)
    {
        if (!_isCarnival || this.invulTime > 0 || IsDead() || !activated)
        {
            return false;
        }

        // Damage is doubled, and the amount reported to the carnival boss is capped at remaining
        // HP. For example, with HP 10 and damage 8, 16 is subtracted, HP becomes -6, and 10 is
        // forwarded.
        damage *= 2;

        int finalDamage = HP - damage > 0 ? damage : (int)HP;

        HP -= damage;

        _carnivalSnakesBoss.Hurt(finalDamage);

        this.invulTime = invulTime;
        // Flash length grows with the doubled damage: 16 damage gives 10.
        tintTimer = 2 + damage / 2;

        if (HP <= 0)
        {
            ChangeState("morte");
        }

        return base.Hurt(damage, invulTime);
    }

    /// <summary>
    /// Sword hits count only in states whose name contains "fraqueza", including the stand-up
    /// state, and at most one hit per frame.
    /// </summary>
    private void VerifyHurtSnake()
    {
        if (!activated || invulTime > 0 || !currentState.name.Contains("fraqueza"))
        {
            return;
        }
        int rectangles = animation.GetRectangles("hurt", _hurtBoundsRects);
        foreach (Rectangle item in Sandbox.Self.hero.swordBounds)
        {
            for (int i = 0; i < rectangles; i++)
            {
                if (item.Intersects(_hurtBoundsRects[i]))
                {
                    tintTimer = 5;
                    invulTime = 15;
                    // The hero factor is truncated to an int. In "fraqueza" each hit is multiplied
                    // by 40 until 200 is reached, so with factor 1 five hits end the window. In
                    // the stand-up state the raw factor is used.
                    int num = (int)Sandbox.Self.hero.damageDealtFactor;
                    if (currentState.name == "fraqueza" && vulnDamageTaken < 200)
                    {
                        num *= 40;
                        vulnDamageTaken += num;
                    }
                    HP -= num;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Emits one burst of 36 debris particles per appearance; the flag blocks repeats until
    /// OnFinishAppear clears it.
    /// </summary>
    private void UpdateAppearing()
    {
        if (unburrowedParticles)
        {
            return;
        }
        for (int i = 0; i < 36; i++)
        {
            Vector2 vector = RNG.NextVector2(collisionBounds);
            vector.X -= 16f;
            Particle particle = new(Loader.LoadTexture($"{GetPath()}/debris{RNG.NextInt(1, 5)}"), vector)
            {
                velocity =
                {
                    Y = RNG.NextFloat(-4f, -2f),
                    X = RNG.NextFloat(-3.5f, 3.5f)
                },
                alphaDecay = 0.0025f,
                angle = RNG.NextFloat(0f, (float)Math.PI * 2f),
                acceleration = new Vector2
                {
                    X = 0f,
                    Y = 0f
                }
            };
            particle.acceleration = new Vector2
            {
                X = particle.velocity.X * -0.02f,
                Y = 0.15f
            };
            particle.rotation = RNG.NextInt(0, 2) == 0 ? RNG.NextFloat(-0.2f, 0.2f) : 0f;
            Sandbox.Self.particleLayers[RNG.NextInt(1, 4)].AddSimpleParticle(particle);
        }
        unburrowedParticles = true;
    }

    private void OnFinishAppear()
    {
        if (_isCarnival)
        {
            // In the carnival the boss moves to layer 3 when above ground; the burrow attack moves
            // it back to layer 1.
            Sandbox.Self.MoveObjectToLayer(this, 3);
        }
        ChangeState("idle");
        unburrowedParticles = false;
    }

    private void UpdateIdle()
    {
        if (!activated)
        {
            return;
        }
        // The cooldown counts down every idle frame; a tail swipe needs it at zero and the
        // "collision_rabada" box touching the hero, then resets it to 30.
        if (tailAttackCooldown > 0)
        {
            tailAttackCooldown--;
        }
        if (tailAttackCooldown <= 0 && animation.GetRectangle("collision_rabada").HasValue && animation.GetRectangle("collision_rabada").Value.Intersects(Sandbox.Self.hero.collisionBounds))
        {
            ChangeState("rabada");
            if (_isCarnival)
            {
                _carnivalSnakesBoss.PlayPullerPhrase("SnakeQueenTail", 1, false);
            }
            tailAttackCooldown = 30;
        }
    }

    /// <summary>
    /// Rotates attacks in the order fire rain, burrow, frontal fireball, driven by lastAttack.
    /// OnFinishFireRain and OnFinishVulnerableReturn also set lastAttack to choose what follows.
    /// </summary>
    private void OnFinishIdle()
    {
        if (!activated)
        {
            return;
        }
        finishIdleTimes++;
        if (finishIdleTimes <= 2)
        {
            return;
        }
        switch (lastAttack)
        {
            case SnakeAttack.FIREBALL_FRONT:
                lastAttack = SnakeAttack.FIREBALL_UP;
                if (_isCarnival)
                {
                    _carnivalSnakesBoss.PlayPullerPhrase("SnakeQueenFireballUp", 2, false);
                }
                ChangeState("bola de fogo cima");
                fireballCycles = 0;
                fireballsShot = 0;
                break;
            case SnakeAttack.FIREBALL_UP:
                // Clears the sweep count so UpdateBurrowMove starts this burrow from zero charges.
                counterCharges = 0;
                ChangeState("enterrando");
                if (_isCarnival)
                {
                    Sandbox.Self.MoveObjectToLayer(this, 1);
                }
                lastAttack = SnakeAttack.BURROW;
                break;
            case SnakeAttack.BURROW:
                ChangeState("bola de fogo");
                lastAttack = SnakeAttack.FIREBALL_FRONT;
                break;
        }
    }

    /// <summary>
    /// The tail swipe needs no per-frame logic; its doubled knockback is applied in VerifyHurtHero.
    /// </summary>
    private void UpdateTailAttack()
    {
    }

    private void OnFinishTailAttack()
    {
        ChangeState("idle");
    }

    /// <summary>
    /// Fires three upward volleys once the animation passes 1000, 1350 and 1700, gated by
    /// fireballsShot so each fires once. The third also sends a ground wave from X 160 or 0
    /// depending on facing.
    /// </summary>
    private void UpdateFireRain()
    {
        if (!animation.GetPoint("bola de fogo point").HasValue)
        {
            return;
        }
        if (fireballsShot == 0 && animation.Time > 1000f)
        {
            ShootFireballUp();
            return;
        }
        if (fireballsShot == 1 && animation.Time > 1350)
        {
            ShootFireballUp();
            return;
        }
        if (fireballsShot == 2 && animation.Time > 1700)
        {
            ShootFireballUp();
            Sandbox.Self.AddObject(new FireballWave(flipHorizontal ? 160 : 0, _isCarnival));
        }
    }

    /// <summary>
    /// When isPissed holds, the first cycle returns early to stay in the state for a second one.
    /// After the last cycle, finishIdleTimes is set to -2, so the next attack waits five idle loops
    /// instead of one.
    /// </summary>
    private void OnFinishFireRain()
    {
        fireballCycles++;
        fireballsShot = 0;
        if (isPissed && fireballCycles < 2)
        {
            return;
        }
        ChangeState("idle");
        lastAttack = SnakeAttack.FIREBALL_UP;
        finishIdleTimes = -2;
        fireballCycles = 0;
    }

    /// <summary>
    /// One debris particle per frame at "particle_point", jittered horizontally, while the burrow
    /// animation shows that point.
    /// </summary>
    private void UpdateBurrow()
    {
        if (!animation.GetPoint("particle_point").HasValue)
        {
            return;
        }
        var vector = animation.GetPoint("particle_point").Value;
        vector.X += RNG.NextInt(-6, 6);
        Particle particle = new(Loader.LoadTexture($"{GetPath()}/debris{RNG.NextInt(1, 5)}"), vector)
        {
            velocity =
            {
                Y = RNG.NextFloat(-4f, -2f),
                X = RNG.NextFloat(-3.5f, 3.5f)
            },
            alphaDecay = 0.0025f,
            angle = RNG.NextFloat(0f, (float)Math.PI * 2f),
            acceleration = new Vector2
            {
                X = 0f,
                Y = 0f
            }
        };
        particle.acceleration = new Vector2
        {
            X = particle.velocity.X * -0.02f,
            Y = 0.15f
        };
        particle.rotation = RNG.NextInt(0, 2) == 0 ? RNG.NextFloat(-0.2f, 0.2f) : 0f;
        Sandbox.Self.particleLayers[RNG.NextInt(1, 4)].AddSimpleParticle(particle);
    }

    /// <summary>
    /// Speed is reset to 1 before the underground phase starts.
    /// </summary>
    private void OnFinishBurrow()
    {
        if (_isCarnival)
        {
            _carnivalSnakesBoss.ChangeSides();
        }
        animation.Speed = 1f;
        ChangeState("abaixo da terra");
    }

    /// <summary>
    /// Signed horizontal offset; positive when the hero is left of the boss.
    /// </summary>
    private float GetDistanceToHero(Hero h)
    {
        return Position.X - h.Position.X;
    }

    /// <summary>
    /// Rumble grows linearly with distance; for example, a hero 250 units away gives 25. A zero
    /// distance is replaced by 0.1.
    /// </summary>
    private void UpdateBurrowVibration()
    {
        float distanceToHero = GetDistanceToHero(Sandbox.Self.hero);
        if (distanceToHero == 0f)
        {
            distanceToHero = 0.1f;
        }
        float num = MathHelper.Lerp(0f, 50f, Math.Abs(distanceToHero) / 500f);
        if (num < 0f)
        {
            Controller.VibrateController(Math.Abs(num), 0f);
        }
        else
        {
            Controller.VibrateController(0f, Math.Abs(num));
        }
    }

    /// <summary>
    /// Sweeps underground between X 757 and 1324. Each charge starts at speed 4.5 toward the facing
    /// side and adds debris 45 units ahead while moving. At an edge the boss turns, then either
    /// pauses 30 frames before the next charge or, once chargeAmount sweeps are done, starts the
    /// 25-frame return.
    /// </summary>
    private void UpdateBurrowMove()
    {
        if (counterChangeDirection == 0)
        {
            if (!charging)
            {
                Velocity.X = flipHorizontal ? 4.5f : (-4.5f);
                counterCharges++;
                charging = true;
            }
            else
            {
                Sandbox.Self.cameraManager.ShakeCamera(1, 1f, false);
                UpdateBurrowVibration();
                Particle particle = new(Loader.LoadTexture($"{GetPath()}/debris{RNG.NextInt(1, 5)}"),
                    Position + Velocity * 10f)
                {
                    velocity =
                    {
                        Y = RNG.NextFloat(-4f, -1f),
                        X = RNG.NextFloat(Velocity.X * -0.2f, Velocity.X * -0.6f)
                    },
                    alphaDecay = 0.0025f,
                    angle = RNG.NextFloat(0f, (float)Math.PI * 2f),
                    acceleration = new Vector2
                    {
                        X = 0f,
                        Y = 0f
                    }
                };
                particle.acceleration = new Vector2
                {
                    X = particle.velocity.X * -0.02f,
                    Y = 0.15f
                };
                particle.rotation = RNG.NextInt(0, 2) == 0 ? RNG.NextFloat(-0.2f, 0.2f) : 0f;
                Sandbox.Self.particleLayers[RNG.NextInt(0, 4)].AddSimpleParticle(particle);
            }
            // Left edge, reached only while moving left.
            if (Position.X <= (float)757 && !flipHorizontal)
            {
                flipHorizontal = true;
                charging = false;
                if (chargeAmount == counterCharges)
                {
                    ChangeState("abaixo da terra return", false);
                    counterReturnSurface = 25;
                    return;
                }
                counterChangeDirection = 30;
                return;
            }
            // Right edge, reached only while moving right; the sweep count is cleared here.
            if (Position.X >= (float)1324 && flipHorizontal)
            {
                flipHorizontal = false;
                charging = false;
                if (chargeAmount <= counterCharges)
                {
                    counterCharges = 0;
                    ChangeState("abaixo da terra return", false);
                    counterReturnSurface = 25;
                    return;
                }
                counterChangeDirection = 30;
                return;
            }
            counterChangeDirection = 0;
        }
        else
        {
            counterChangeDirection--;
        }
    }

    /// <summary>
    /// The post-decrement fires on the update where the counter has reached 0, so a start of 25
    /// waits 26 updates. The boss surfaces at 834 after a leftward charge or at 1256 after a
    /// rightward one.
    /// </summary>
    private void UpdateBurrowReturn()
    {
        if (counterReturnSurface-- <= 0)
        {
            Velocity.X = 0f;
            Position.X = flipHorizontal ? 834 : 1256;
            ChangeState("desenterrando");
            // Clearing this re-arms the 36-particle burst in UpdateUnburrow.
            unburrowedParticles = false;
        }
    }

    private void UpdateUnburrow()
    {
        if (unburrowedParticles)
        {
            return;
        }
        for (int i = 0; i < 36; i++)
        {
            Vector2 vector = RNG.NextVector2(collisionBounds);
            vector.X -= 16f;
            Particle particle = new(Loader.LoadTexture($"{GetPath()}/debris{RNG.NextInt(1, 5)}"), vector)
            {
                velocity =
                {
                    Y = RNG.NextFloat(-4f, -2f),
                    X = RNG.NextFloat(-3.5f, 3.5f)
                },
                alphaDecay = 0.0025f,
                angle = RNG.NextFloat(0f, (float)Math.PI * 2f),
                acceleration = new Vector2
                {
                    X = 0f,
                    Y = 0f
                }
            };
            particle.acceleration = new Vector2
            {
                X = particle.velocity.X * -0.02f,
                Y = 0.15f
            };
            particle.rotation = RNG.NextInt(0, 2) == 0 ? RNG.NextFloat(-0.2f, 0.2f) : 0f;
            Sandbox.Self.particleLayers[RNG.NextInt(1, 4)].AddSimpleParticle(particle);
        }
        unburrowedParticles = true;
    }

    /// <summary>
    /// lastAttack is still BURROW here, so the next attack after idle is the frontal fireball.
    /// </summary>
    private void OnFinishUnburrow()
    {
        if (_isCarnival)
        {
            Sandbox.Self.MoveObjectToLayer(this, 3);
        }
        ChangeState("idle");
    }

    /// <summary>
    /// Shakes and rumbles only while the swallow animation is between 3400 and 3500.
    /// </summary>
    private void UpdateSwallow()
    {
        if (ExtensionMethods.Between(animation.Time, 3400, 3500))
        {
            Sandbox.Self.cameraManager.ShakeCamera(30, 3f, false);
            Controller.VibrateController(30f, 30f);
        }
    }

    /// <summary>
    /// Spits one horizontal fireball per attack once the animation passes 2600; fireballSpat blocks
    /// repeats until OnFinishSpitFireball clears it. The carnival variant gets its fireball from
    /// CarnivalSnakeFireball.Sort and voices a line keyed by the returned code.
    /// </summary>
    private void UpdateSpitFireball()
    {
        if (!(animation.Time > 2600))
        {
            return;
        }
        if (animation.GetPoint("bola de fogo point").HasValue && !fireballSpat)
        {
            fireballSpat = true;
            SnakeFireball fireball;
            if (_isCarnival)
            {
                fireball = CarnivalSnakeFireball.Sort(new Vector2(flipHorizontal ? 4 : (-4), 0f), 4, out var code);
                _carnivalSnakesBoss.PlayPullerPhrase($"SnakeQueenFireball{code}", 1, false);
            }
            else
            {
                fireball = new SnakeFireball(new Vector2(flipHorizontal ? 4 : (-4), 0f), 4, "Particles/fireball");
            }
            fireball.animation.Scales = 2f;
            fireball.size = new Point(40, 20);
            fireball.Position = animation.GetPoint("bola de fogo point").Value;
            Sandbox.Self.AddObject(fireball);
        }
    }

    /// <summary>
    /// Resets the spit flag and the loop count before the open-mouth phase, which follows in both
    /// variants.
    /// </summary>
    private void OnFinishSpitFireball()
    {
        fireballSpat = false;
        openMouthLoops = 0;
        if (_isCarnival)
        {
            ChangeState("boca aberta");
        }
        else
        {
            ChangeState("boca aberta");
        }
    }

    /// <summary>
    /// Outside the carnival, any hero fireball overlapping "mouth_area" is removed and the swallow
    /// starts; in the carnival the mouth only loops until it closes.
    /// </summary>
    private void UpdateOpenMouth()
    {
        if (_isCarnival)
        {
            return;
        }
        if (animation.GetRectangle("mouth_area").HasValue)
        {
            var mouthRect = animation.GetRectangle("mouth_area").Value;
            var fireballList = Sandbox.Self.GetObjects<MelneTia.Objects.Projectiles.HeroFireball>();
            foreach (var fireball in fireballList)
            {
                if (fireball.collisionBounds.Intersects(mouthRect))
                {
                    fireball.kill = true;
                    ChangeState("engolindo bola de fogo");
                }
            }
        }
    }

    /// <summary>
    /// Closes the mouth after five loops if nothing was swallowed.
    /// </summary>
    private void OnFinishOpenMouth()
    {
        openMouthLoops++;
        if (openMouthLoops >= 5)
        {
            openMouthLoops = 0;
            ChangeState("boca aberta_return");
        }
    }

    private void OnFinishOpenMouthReturn()
    {
        ChangeState("idle");
    }

    /// <summary>
    /// The vulnerable window starts with both of its counters cleared.
    /// </summary>
    private void OnFinishSwallow()
    {
        ChangeState("fraqueza");
        vulnDamageTaken = 0;
        vulnerableLoops = 0;
    }

    /// <summary>
    /// Ends the window early on death or once 200 amplified damage has been taken.
    /// </summary>
    private void UpdateVulnerable()
    {
        if (HP < 0f)
        {
            vulnDamageTaken = 0;
            vulnDamageTaken = 0;
            ChangeState("morte");
        }
        else if (vulnDamageTaken >= 200)
        {
            vulnerableLoops = 0;
            vulnDamageTaken = 0;
            ChangeState("fraqueza_levantando");
        }
    }

    /// <summary>
    /// The window lasts five animation loops unless damage or death ends it sooner.
    /// </summary>
    private void OnFinishVulnerable()
    {
        if (HP < 0f)
        {
            vulnDamageTaken = 0;
            vulnDamageTaken = 0;
            ChangeState("morte");
            SoundManager.PlaySceneSoundFX("Boss Explosao morte", false);
            animation.CurrentAnimation.Looping = false;
        }
        vulnerableLoops++;
        if (vulnerableLoops >= 5)
        {
            ChangeState("fraqueza_levantando");
            vulnerableLoops = 0;
        }
    }

    /// <summary>
    /// Setting FIREBALL_FRONT makes fire rain the next attack.
    /// </summary>
    private void OnFinishVulnerableReturn()
    {
        ChangeState("idle");
        lastAttack = SnakeAttack.FIREBALL_FRONT;
    }

    /// <summary>
    /// Runs its effects once, after the death animation passes 6000. Outside the carnival it opens
    /// the walls, locks the hero, lets the music run out from the loop end, and grants the
    /// no-damage achievement if the hero was never hit.
    /// </summary>
    private void UpdateDeath()
    {
        if (!(animation.Time > 6000f) || sparkled)
        {
            return;
        }
        if (!_isCarnival)
        {
            Sandbox.Self.AddObject(new ScreenFlash(120, 0.025f));
            Sandbox.Self.GetObjectByName<Object2D>("Wall").Trigger();
            Sandbox.Self.GetObjectByName<Object2D>("WallTexture").Trigger();
            Sandbox.Self.hero.LockHero();
            bossMusic.setMode(FMOD.MODE.LOOP_OFF);
            bossMusic.setPosition(52800u, FMOD.TIMEUNIT.MS);
            if (willEarnAchievement)
            {
                SteamManager.ToggleAchievement("NO_DAMAGE_BOSS_WORLD1");
            }
        }
        sparkled = true;
    }

    /// <summary>
    /// Ends the stage timer and fills a widened camera area with 256 falling sparkles. For bounds
    /// with Y 0 and height 720, they spawn from Y -300 to 570. Afterwards it starts the ending
    /// cutscene or notifies the carnival boss, then removes itself.
    /// </summary>
    private void OnFinishDeath()
    {
        StageTimeCounter.StopTime();
        Rectangle cameraBounds = Sandbox.Self.camera.GetCameraBounds();
        cameraBounds.Y -= 300;
        cameraBounds.Height += 150;
        Sandbox.Self.AddObject(new ScreenFlash(15, 0.025f));
        for (int i = 0; i < 256; i++)
        {
            AnimatedParticle animatedParticle = new(Loader.LoadTexture($"Particles/sparkle{RNG.NextInt(1, 4)}"),
                RNG.NextVector2(cameraBounds), 2, 6, Animation.LoopType.InfiniteLoop)
            {
                alpha = 2.5f,
                alphaDecay = 0.01f,
                velocity =
                {
                    Y = RNG.NextFloat(0.65f, 2f)
                }
            };
            Sandbox.Self.particleLayers[RNG.NextInt(0, 4)].AddSimpleParticle(animatedParticle);
        }
        Objects.GameObjects.AchievementSystem.Achieve(1);
        if (!_isCarnival)
        {
            CutSceneManager.TriggerCutscene("CutScene14BossEnd", Rectangle.Empty);
        }
        else
        {
            _carnivalSnakesBoss.KillQueenSnake();
        }
        kill = true;
    }

    /// <summary>
    /// Counts the volley first, then launches five upward fireballs spread 2 apart, from 4 left of
    /// "bola de fogo point" to 4 right, with random vertical jitter. It needs that point to exist,
    /// which UpdateFireRain checks.
    /// </summary>
    private void ShootFireballUp()
    {
        fireballsShot++;
        for (int i = 0; i < 5; i++)
        {
            SnakeFireball fireball;
            if (_isCarnival)
            {
                fireball = CarnivalSnakeFireball.Sort(new Vector2(0f, -3f), 2);
                fireball.Position = animation.GetPoint("bola de fogo point").Value;
            }
            else
            {
                fireball = new SnakeFireball(new Vector2(0f, -3f), 2, "Particles/fireball")
                {
                    Position = animation.GetPoint("bola de fogo point").Value
                };
            }
            fireball.Position.X -= 4f;
            fireball.Position.X += 2 * i;
            fireball.Position.Y += RNG.NextInt(-8, 8);
            fireball.animation.rotation = MathHelper.ToRadians(-90f);
            Sandbox.Self.AddObject(fireball);
        }
    }

    /// <summary>
    /// Facing follows the sign of horizontal velocity; zero leaves it unchanged.
    /// </summary>
    private void VerifyFacing()
    {
        if (Velocity.X > 0)
        {
            flipHorizontal = true;
            return;
        }

        if (Velocity.X < 0)
        {
            flipHorizontal = false;
        }
    }

    /// <summary>
    /// Rebuilds the draw effects each frame. The red skin applies when isPissed holds, with
    /// brightness rising from 1 to 1.5 as colorizeFactor ramps; a white tint applies while
    /// tintTimer runs.
    /// </summary>
    private void VerifyShaders()
    {
        effectList.Clear();

        if (isPissed)
        {
            _effectFactor.SetValue(colorizeFactor);
            _effectAddedBrightness.SetValue(1f + 0.5f * colorizeFactor);
            effectList.Add(redSkin);
        }

        if (tintTimer > 0)
        {
            _tintEffectColor.SetValue(Color.White.ToVector4());
            effectList.Add(ShaderManager.tintEffect);
        }
    }

    /// <summary>
    /// The carnival voice line plays only once, guarded by _playedPissed.
    /// </summary>
    private void VerifyIsPissed()
    {
        if (!isPissed)
        {
            return;
        }
        if (_isCarnival && !_playedPissed)
        {
            _playedPissed = true;
            _carnivalSnakesBoss.PlayPullerPhrase("SnakeQueenPissed", 1, false);
        }
        colorizeFactor = colorizeFactor.StepTowards(1f, 0.01f);
    }

    /// <summary>
    /// Stays invisible until activation, though hurt checks and state updates still run.
    /// </summary>
    public override void Draw(SpriteBatch spriteBatch)
    {
        animation.Alpha = activated ? 1f : 0f;
        VerifyShaders();
        animation.Draw(effectList, (float)HeroGame.GameTime.ElapsedGameTime.TotalMilliseconds, spriteBatch);
        if (HeroGame.DrawDebug)
        {
            spriteBatch.DrawRectangle(collisionBounds, Color.LawnGreen);
        }
    }
    public Texture2D LoadHealthBarTexture()
    {
        return Loader.LoadLanguageDependentTexture("Hud/HealthBar/HP_name_snake");
    }
    public override void OnCollide(Object2D otherObject)
    {
    }
    /// <summary>
    /// Divides by a fixed 800, so HP 400 gives 0.5.
    /// </summary>
    public float GetHealthRatio()
    {
        return HP / 800f;
    }
    public bool IsDead()
    {
        return HP <= 0f;
    }

    public bool GetIsCarnival()
    {
        return _isCarnival;
    }

    /// <summary>
    /// The rotation order used by OnFinishIdle to pick the next attack.
    /// </summary>
    private enum SnakeAttack
    {
        FIREBALL_FRONT,
        FIREBALL_UP,
        BURROW
    }
}
