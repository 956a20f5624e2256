/*
 * A checkpoint flag that starts lowered or already raised, depending on whether the scene's stored
 * checkpoint index has reached this flag's index. doTheThing, called from outside, raises a
 * lowered flag and plays its sound. Update switches goingUp to idleUp when that animation ends,
 * then creates a spinning glow sprite. The glow's growth in turn triggers a one-shot particle
 * burst that is added to the scene. The glow itself is kept, updated and drawn only by this flag.
 */
namespace MelneTia.Objects.Events;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MelneTia.Scenes;
using MelneTia.Engine.Core.Particles;

class CheckPointFlag : AnimatedObject
{
    private enum State {idleDown, goingUp, idleUp}
    private State currentState;

    private Object2D brilho;
    private Texture2D texturaBrilho;
    private float rotationVelocity;
    private int counterBrilho;
    private bool geradorAdicionado;
    private bool brilhoGerado;
    private ParticleGenerator<Particle> gen;
    private int index;
    private int Height;

    public CheckPointFlag(int index)
        : base(Loader.Load<Texture2D>("Objects/checkpoint", Loader.ContentGroup.LEVEL))
    {
        // The sheet is read as 11 columns by 2 rows, so each frame is one column wide and half the
        // sheet high.
        var width = animation.spriteSheet.Width / 11;
        Height = animation.spriteSheet.Height / 2;

        texturaBrilho = Loader.Load<Texture2D>("Objects/checkpoint_efeito", Loader.ContentGroup.LEVEL);

        animation.AddAnimationC("idleDown", width, Height, 1, 20, MelneTia.Core.Animation.LoopType.FixedLastFrame, 0, 0, 0, -Height / 2, null);
        animation.AddAnimationC("goingUp", width, Height, 11, 3, MelneTia.Core.Animation.LoopType.FixedLastFrame, 0, 0, 0, -Height / 2, null);
        // The looping raised animation reads from the second row, at y offset Height.
        animation.AddAnimationC("idleUp", width, Height, 6, 5, MelneTia.Core.Animation.LoopType.InfiniteLoop, 0, Height, 0, -Height / 2, null);

        this.index = index;
        // Flags whose index is at or below the stored checkpoint are shown already raised, with no
        // sound or glow.
        if (Sandbox.Self.checkPoint < index)
        {
            ChangeState(State.idleDown);
        }
        else
        {
            ChangeState(State.idleUp);
        }
        ignoresCollision = true;
        collidesWithSolid = false;

        SoundManager.CreateSound("checkpoint", "Content/Sound/All/checkpoint.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

        spriteLayer = 2;
    }

    private void ChangeState(State state)
    {
        currentState = state;
        // The animation key is the enum member's name, so State names must match the names
        // registered above.
        animation.SetAnimation(Enum.GetName(currentState.GetType(), currentState), false);
    }
    public override void Update(GameTime gameTime)
    {
        switch (currentState)
        {
            case State.goingUp:
                // The raise animation uses FixedLastFrame, so it holds its last frame until this
                // switch to idleUp.
                if (animation.animationEnded)
                {
                    ChangeState(State.idleUp);
                    CreateBrilho();
                }
                break;
            case State.idleUp:
            {
                updateBrilho();
            }
            break;
        }

        base.Update(gameTime);
    }

    private void CreateParticles()
    {
        List<Texture2D> listt = new List<Texture2D>()
        {
            Loader.Load<Texture2D>("Particles/particula_brilho_1", Loader.ContentGroup.LEVEL),
            Loader.Load<Texture2D>("Particles/particula_brilho_2", Loader.ContentGroup.LEVEL)
        };
        
        gen = new ParticleGenerator<Particle>(listt);
    

        // Same offset as the glow, so the particles come from the glow's centre.
        gen.Position = Position + new Vector2(-3, -Height + 12);
        gen.initialAngle = new Vector2(0f, 360f);
        gen.initialYSpeed = new Vector2(1f, -2.5f);
        gen.initialXSpeed = new Vector2(-1.7f, 1.7f);
        gen.initialAlpha = new Vector2(0.6f, 0.8f);
        gen.SetLayers(new[] { 1 });
        gen.spawnInterval = 16;
        gen.acceleration = new Vector2(0f, .07f);
        gen.particlesPerCycle = 35;
        gen.followCamera = false;
        gen.rotationVariation = new Vector2(-30, 30);
        // One cycle of 35 particles gives a single burst.
        gen.cycles = 1;
        gen.alphaDecayVariation = new Vector2(0.02f, 0.045f);
        Sandbox.Self.AddObject(gen);
    }

    private void CreateBrilho()
    {
        // Ensures only one glow is created per flag.
        if (!brilhoGerado)
        {
            brilho = new Object2D(texturaBrilho);
            
            brilho.Position = Position + new Vector2(-3, -Height + 12);
            // The glow starts invisible at zero scale and grows in updateBrilho.
            brilho.ScaleX = brilho.ScaleY = 0f;
            brilho.alpha = 0f;
            rotationVelocity = 20f;

            brilhoGerado = true;
        }

    }
    internal void doTheThing()
    {
        // Only a lowered flag reacts, so repeated calls while raising or raised do nothing.
        if (currentState == State.idleDown)
        {
            ChangeState(State.goingUp);
            SoundManager.PlaySound("checkpoint", false, ChannelGroupManager.SceneFX).setVolume(0.7f);
        }
    }
    private void updateBrilho()
    {

        if (brilhoGerado)
        {
            // For the first 29 frames the glow fades in and the spin slows toward 5. For example,
            // on the first frame alpha goes 0 to 0.12, and scale becomes 0.12 + 0.2 × 0.68 ≈
            // 0.256, already past 0.2.
            if (++counterBrilho < 30)
            {
                rotationVelocity = MathHelper.Lerp(rotationVelocity, 5, .2f);
                brilho.alpha = MathHelper.Lerp(brilho.alpha, 0.6f, .2f);
                brilho.ScaleX = brilho.ScaleY  = 
                    MathHelper.Lerp(brilho.alpha, 0.8f, .2f);
                // The particle generator is created at most once, the first time the glow scale
                // exceeds 0.2.
                if (!geradorAdicionado && brilho.ScaleX > 0.2f)
                {
                    geradorAdicionado = true;
                    CreateParticles();
                }
            }
            else
            {
                // After that the glow fades toward 0 while still spinning, slowing toward 3.
                rotationVelocity = MathHelper.Lerp(rotationVelocity, 3, .1f);
                brilho.alpha = MathHelper.Lerp(brilho.alpha, 0f, .12f);
            }
            brilho.Rotation += rotationVelocity;
        }
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
        // The glow is never added to the scene, so this is the only place it is drawn, just before
        // the flag.
        if (brilho != null)
        {
            brilho.Draw(spriteBatch);
        }

        base.Draw(spriteBatch);
    }
}
