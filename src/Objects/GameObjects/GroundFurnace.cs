/*
 * A boiler that rises out of the ground when its ground switch turns on. Once a hero fireball hits
 * it, it runs a timed sequence that ends by turning on a set of trigger switches. Burning locks
 * the hero. Update then counts frames to close the door, start the motor loop and, at frame 180,
 * set the switches and unlock the hero. The looping burn and motor sounds fade with whether the
 * boiler is on screen, and a point light brightens during the sequence.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using MelneTia.Objects.Projectiles;
using FMOD;
using static System.Math;
using Penumbra;
using MelneTia.Engine.Core.Objects;

namespace MelneTia.Objects.GameObjects
{
  internal class GroundFurnace : Object2D, IBurnable, ILightSource
  {
    private List<Switch> triggerSwitches;
    private bool triggered;
    private bool done;
    private MelneTia.Core.Animation anim;
    private PointLight light = new PointLight();
    private float lightIntensity;
    private int stateCounter;
    private Switch groundSwitch;
    private bool grounded = true;
    private bool playedSound;
    private Vector2 targetPosition;
    private int counter;
    private Channel motorChannel;
    private Channel queimandoChannel;

    public GroundFurnace(string triggerSwitches, string groundSwitch, Vector2 position)
      : base(null)
    {
      this.targetPosition = position;
      this.Position = position;
      // Starts 100 px below its target. At 0.5 px per frame the rise takes 200 frames.
      this.Position.Y += 100f;
      this.spriteLayer = 1;
      this.anim = new MelneTia.Core.Animation(Loader.LoadTexture("Objects/Bridge/boiler", Loader.ContentGroup.LEVEL));
      this.anim.AddAnimationC("idle", 50, 50, 1, 10, MelneTia.Core.Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, (Action) null);
      this.anim.AddAnimationC("burn", 50, 50, 3, 7, MelneTia.Core.Animation.LoopType.InfiniteLoop, 0, 50, 0, 0, (Action) null);
      this.anim.AddAnimationC("close", 50, 50, 6, 7, MelneTia.Core.Animation.LoopType.FixedLastFrame, 0, 100, 0, 0, (Action) null);
      this.anim.AddAnimationC("loopClosed", 50, 50, 3, 7, MelneTia.Core.Animation.LoopType.InfiniteLoop, 0, 150, 0, 0, (Action) null);
      this.anim.SetAnimation("idle", false);
      this.collidesWithSolid = false;
      this.triggerSwitches = SwitchManager.local.GetSwitches(triggerSwitches);
      this.groundSwitch = SwitchManager.local.GetSwitch(groundSwitch);
      this.lowPriority = true;
      SoundManager.CreateSound("Fornalha Motor", "Content/Sound/Level 1/Fornalha Motor.ogg", MODE.LOOP_NORMAL | MODE._2D);
      SoundManager.CreateSound("Fornalha queimando", "Content/Sound/Level 1/Fornalha queimando.ogg", MODE.LOOP_NORMAL | MODE._2D);
      SoundManager.CreateSound("steam", "Content/Sound/Level 1/steam.ogg", MODE.LOOP_OFF | MODE._2D);
      SoundManager.CreateSound("Fornalha aparecendo", "Content/Sound/DLC_MORTOS/Fornalha aparecendo.ogg", MODE.LOOP_OFF | MODE._2D);
    }

    public void Burn(HeroFireball fireball)
    {
      // Only the first fireball counts; later ones do nothing.
      if (this.triggered)
        return;
      this.triggered = true;
      this.anim.SetAnimation("burn", false);
      this.queimandoChannel = SoundManager.PlaySound("Fornalha queimando", false, ChannelGroupManager.SceneFX);
      // The hero stays locked until Update reaches frame 180.
      Scenes.Sandbox.Self.hero.LockHero();
    }

    public bool GetBurnHurtImmunity(HeroFireball fireball)
    {
      return false;
    }

    public override void Update(GameTime gameTime)
    {
      // Rises only while the switch is on and the boiler is still below its target.
      if (this.groundSwitch.value && (double) this.Position.Y > (double) this.targetPosition.Y)
      {
        if (!this.playedSound)
        {
          SoundManager.PlaySceneSoundFX("Fornalha aparecendo", false);
          this.playedSound = true;
        }
        this.Position.Y = this.Position.Y.StepTowards(this.targetPosition.Y, 0.5f);
        // Shakes sideways around the target X while rising.
        this.Position.X = this.targetPosition.X + (float) RNG.NextInt(-1, 1);
      }
      this.UpdateChannelsVolume();
      base.Update(gameTime);
      this.anim.Update();
      // Everything below runs only between the fireball and the end of the sequence, so the light
      // stops changing once the sequence is done.
      if (!this.triggered || this.done)
        return;
      ++this.stateCounter;
      // At frame 60 the door closes with a burst of steam.
      if (this.stateCounter == 60)
      {
        this.anim.SetAnimation("close", false);
        SoundManager.PlaySound("steam", false, ChannelGroupManager.SceneFX);
      }
      // When the close animation ends, the closed loop and the motor sound start. Switching away
      // from "close" here makes this fire once.
      if (this.anim.Is("close") && this.anim.animationEnded)
      {
        this.anim.SetAnimation("loopClosed", false);
        this.motorChannel = SoundManager.PlaySound("Fornalha Motor", false, ChannelGroupManager.SceneFX);
      }
      if (this.stateCounter == 180)
      {
        foreach (Switch triggerSwitch in this.triggerSwitches)
          triggerSwitch.value = true;
        this.done = true;
        Scenes.Sandbox.Self.hero.UnlockHero();
      }
      // Intensity moves 7% of the way to 1 each frame, reaching about 0.99 after 60 frames.
      this.lightIntensity = MathHelper.Lerp(this.lightIntensity, this.triggered ? 1f : 0.0f, 0.07f);
      this.UpdateLight();
    }

    /// <summary>
    /// For each looping channel that exists and is playing, volume eases 5% per frame toward 1.1
    /// while on screen and toward -0.1 while off screen.
    /// </summary>
    private void UpdateChannelsVolume()
    {
      // A channel has no handle until its sound has been played.
      if (this.motorChannel.hasHandle())
      {
        bool isPlaying = false;
        this.motorChannel.isPlaying(out isPlaying);
        if (isPlaying)
        {
          float volume = 0.0f;
          this.motorChannel.getVolume(out volume);
          if (this.onScreen)
            this.motorChannel.setVolume(MathHelper.Lerp(volume, 1.1f, 0.05f));
          else
            this.motorChannel.setVolume(MathHelper.Lerp(volume, -0.1f, 0.05f));
        }
      }
      if (!this.queimandoChannel.hasHandle())
        return;
      bool isPlaying1 = false;
      this.queimandoChannel.isPlaying(out isPlaying1);
      if (!isPlaying1)
        return;
      float volume1 = 0.0f;
      this.queimandoChannel.getVolume(out volume1);
      if (this.onScreen)
        this.queimandoChannel.setVolume(MathHelper.Lerp(volume1, 1.1f, 0.05f));
      else
        this.queimandoChannel.setVolume(MathHelper.Lerp(volume1, -0.1f, 0.05f));
    }

    public override void CalculateCollisionBounds()
    {
      base.CalculateCollisionBounds();
      // A 16x32 box starting 16 px in from the left of the 50x50 sprite.
      this.collisionBounds = new Rectangle(this.Position.intX() + 16, this.Position.intY(), 16, 32);
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      base.Draw(spriteBatch);
      this.anim.Draw(spriteBatch, this.Position + new Vector2(0.0f, -2f));
    }

    public Light GetLight()
    {
      this.light.Color = Color.LightGoldenrodYellow;
      this.light.Intensity = this.lightIntensity;
      this.light.SetScale = 256f;
      // The light stays off until the fireball lands.
      this.light.Enabled = this.triggered;
      this.light.AutoControlEnabled = true;
      this.light.Position = this.collisionBounds.Center.ToVector2();
      this.light.ShadowType = Scenes.Sandbox.Self.shadowtype;
      this.light.OverrideDisabledWhenDistant = true;
      return (Penumbra.Light) this.light;
    }

    public void UpdateLight()
    {
      if (!Scenes.Sandbox.Self.EnableLighting)
        return;
      this.light.Intensity = this.lightIntensity;
      this.light.Enabled = this.triggered;
      this.light.Position = this.collisionBounds.Center.ToVector2();
    }
  }
}
