/*
 * A sorcerer missile fades in, steps toward a parking point its owner keeps setting, and waits
 * there. It then blinks its tint with a warning sound, flies in a straight line at the hero or at
 * a given target, and bursts after a fixed flight time. Update spawns trail particles, runs the
 * handler for the current state, then moves the light to the new position. Each handler resets
 * stateCounter when it hands over, so every phase counts from zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Runtime.Serialization.Json;
using Penumbra;
using MelneTia.Engine.Core;
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;

namespace MelneTia.Objects;

class MagicMissile : Object2D, ILightSource
{
    enum MissileState
    {
        APPEARING, TRAVELING, CIRCLING, FLYING
    }

    /// <summary>
    /// Parking point: the missile steps toward it while traveling and is pinned to it on every
    /// circling frame, so an owner moving it each frame drags the parked missile along.
    /// </summary>
    public Vector2 targetPosition;
    public int stateCounter;
    int particleCounter;
    /// <summary>
    /// Extra frames added to every circling threshold, which delays the blink, the warning sound
    /// and the launch; a delay of 45 pushes each of them 45 frames later.
    /// </summary>
    public int delay;

    Effect colorize;

    MissileState currentState;

    PointLight light = new PointLight();

    float lerpSpeed = 2f;
    Vector2 velocity;

    float colorFactor;

    Animation anim;

    Object2D _target;

    public MagicMissile(Object2D target) : base(Loader.LoadTexture("Enemies/bossSorcerer/magicMissile/missile", Loader.ContentGroup.LEVEL))
    {
        _target = target;
        currentState = MissileState.APPEARING;

        alpha = 0;
        colorize = ShaderManager.colorizeEffect;

        collidesWithSolid = false;
        isSolid = false;

        anim = new Animation(texture);
        anim.AddAnimationC("default", 37, 37, 8, 6, Animation.LoopType.InfiniteLoop);
        anim.SetAnimation("default", false);

        SoundManager.CreateSound("mm_prep", "Content/Enemies/bossSorcerer/Feiticeiro Missiles preparacao p atacar heroi.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        SoundManager.CreateSound("mm_travel", "Content/Enemies/bossSorcerer/Feiticeiro Missiles rodeando heroi.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
    }

    public override void Update(GameTime gameTime)
    {
        anim.Update();
        if(alpha > 0.9f)
        {
            particleCounter++;
            // The counter goes 1, 2, 3, 4 and spawns on 4, so one trail particle appears every
            // fourth frame.
            if (particleCounter > 3)
            {
                particleCounter = 0;
                // Picks a random trail texture at the previous position, jittered by up to 4
                // pixels on each axis, with alpha decay 0.025 and shrinking scale.
                Particle p = new Particle(Loader.LoadTexture($"Enemies/bossSorcerer/magicMissile/mp{RNG.NextInt(1,5)}", Loader.ContentGroup.LEVEL), previousPosition);
                p.alpha = 1f;
                p.alphaDecay = 0.025f;
                p.scaleVariation = -0.04f;
                p.position += RNG.NextVector2(-4f, 4f, -4f, 4f);
                Sandbox.Self.particleLayers[3].AddSimpleParticle(p);
            }
        }

        switch (currentState)
        {
            case MissileState.APPEARING:
                UpdateAppear();
                break;
            case MissileState.TRAVELING:
                UpdateTravel();
                break;
            case MissileState.CIRCLING:
                UpdateCircle();
                break;
            case MissileState.FLYING:
                UpdateFlying();
                break;
        }

        UpdateLight();

        base.Update(gameTime);
    }

    void UpdateAppear()
    {
        alpha += 0.05f;
        if (alpha >= 1f)
        {
            stateCounter = 0;
            currentState = MissileState.TRAVELING;
        }
    }
    void UpdateTravel()
    {
        lerpSpeed += 0.1f;
        Position = Position.StepTowards(targetPosition, lerpSpeed);
        // Within 2 pixels the missile snaps exactly onto the point, so circling starts from the
        // point itself rather than from a near miss.
        if (Vector2.Distance(Position, targetPosition) < 2)
        {
            Position = targetPosition;
            currentState = MissileState.CIRCLING;
            stateCounter = 0;
        }
    }
    void UpdateCircle()
    {
        stateCounter++;
        // With delay 0, frames 1 to 75 pin the missile to the point, frames 76 to 120 blink, and
        // frame 121 launches; delay shifts the last two phases.
        if(stateCounter > 120 + delay)
        {
            colorFactor = 0.85f;
            stateCounter = 0;
            currentState = MissileState.FLYING;
            // Aims at the hero's centre when there is no target, else at the target's centre; the
            // direction is computed once, so the flight is straight at 3.5 pixels per frame.
            velocity = (_target == null ? Sandbox.Self.hero.collisionBounds.Center.ToVector2() : _target.collisionBounds.Center.ToVector2()) - Position;
            velocity.Normalize();
            velocity *= 3.5f;
        }
        else if(stateCounter > 75 + delay)
        {
            if (stateCounter == 76 + delay)
                SoundManager.PlaySceneSoundFX("mm_prep").setVolume(0.8f);

            // Six-frame blink: counter mod 6 of 0 to 2 gives colorFactor 0, and 3 to 5 gives 0.85.
            colorFactor = (stateCounter % 6 < 3) ? 0 : 0.85f;
        }
        else
        {
            // Fires on frame 1, and again on frame 121 when delay is at least 46, because this
            // branch runs up to 75 + delay.
            if(stateCounter % 120 == 1)
                SoundManager.PlaySceneSoundFX("mm_travel").setVolume(0.8f);
            Position = targetPosition;
        }
    }
    void UpdateFlying()
    {
        Position += velocity;

        stateCounter++;
        // The counter passes 60 after 61 moves, about 213 pixels of flight, and then the missile
        // bursts.
        if (stateCounter > 60)
            BlowUp();
    }

    public void BlowUp()
    {
        Sandbox.Self.AddObject(new OrbDeathAnim()
        {
            Position = Position,
        });
        kill = true;
    }

    public override void OnCollide(Object2D otherObject)
    {
        if (currentState != MissileState.FLYING) return;

        if(_target == null && otherObject is Hero)
        {
            if(!(Sandbox.Self.hero.BlockedByShield(collisionBounds)))
                (otherObject as Hero).Hurt(2, collisionBounds);
            if (currentState == MissileState.FLYING)
                BlowUp();
        }
        else if(_target is GorillaBoss && otherObject is MagicMissile)
        {
            GorillaBoss gb = (GorillaBoss)_target;
            gb.Hurt(2000, 20);
            gb.tintTimer = 40;
            gb.ChangeState("morte", true);
            BlowUp();
        }
        
        base.OnCollide(otherObject);
    }

    public override void CalculateCollisionBounds()
    {
        collisionBounds = new Rectangle(Position.intX(), Position.intY(), 16, 16).CenterOnTopLeft();
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
        colorize.Parameters["tintColor"].SetValue(new Color(163, 73, 164).ToVector4());
        colorize.Parameters["factor"].SetValue(1 - colorFactor);

        anim.DrawCentered(spriteBatch, Position, colorize);
    }

    public Light GetLight()
    {
        light.Color = new Color(128, 190, 255);
        light.Intensity = 1f;
        light.SetScale = 128;
        light.Enabled = true;
        light.Position = Position;
        light.ShadowType = Sandbox.Self.shadowtype;
        return light;
    }

    public void UpdateLight()
    {
        if (!Sandbox.Self.EnableLighting)
            return;
        light.Position = Position;
    }
}
