/*
 * A gold pickup in three sizes that adds its value to the saved gold, plays a sound, bursts into
 * sparkles and gives off a small yellow light. The falling flag picks its behaviour. Falling coins
 * use gravity, bounce on tiles, can be hooked and are collected through OnCollide. Placed coins
 * ignore collisions and are collected by a bounds check against the hero in every Update. Collect
 * credits the gold, and its kill guard keeps a coin from counting twice.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using System;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Core.Objects;
using Penumbra;

namespace MelneTia.Objects.GameObjects
{
  internal class Coin : DynamicObject, ILightSource, ICollectable
  {
    private Animation anim;
    public int value;
    private int size;
    private float bounciness = 1f;
    private bool _dirtyCollisionBounds = true;
    private PointLight light = new PointLight();

    public Coin(bool falling, string type = "")
      : base(null)
    {
      this.anim = new Animation(Loader.LoadTexture("Objects/moeda" + type, Loader.ContentGroup.LEVEL));
      this.size = 0;


      // Example: type "M" loads Objects/moedaM, is worth 10 and uses 20x20 frames. Any other type
      // falls to the plain 16x16 coin worth 1.
      switch (type)
      {
        case "M":
          this.value = 10;
          this.size = 20;
          break;
        case "G":
          this.value = 25;
          this.size = 27;
          break;
        default:
          this.value = 1;
          this.size = 16;
          break;
      }
      this.anim.AddAnimationC("idle", this.size, this.size, 6, 4, MelneTia.Core.Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, (Action) null);
      this.anim.SetAnimation("idle", false);
      this.isSolid = false;
      this.ignoreCollisionWith.Add(typeof (Coin));
      this.collidesWithSolid = falling;
      this.ApplyGravity = falling;
      this.isHookable = falling;
      this.ignoresCollision = !falling;
      SoundManager.CreateSound("coin", "Content/Sound/All/Coin_S.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
      CreateLight();

    }

    public override void Initialize()
    {
      this.CalculateCollisionBounds();
      base.Initialize();
    }

    public override void Update(GameTime gameTime)
    {
      base.Update(gameTime);
      this.anim.Update();
      // Sideways speed loses 0.05 per frame until it reaches 0.
      this.Velocity.X = this.Velocity.X.StepTowards(0.0f, 0.05f);
      UpdateLight();
      this.VerifyCollisionWithHero();
    }

    public virtual void VerifyCollisionWithHero()
    {
      // Falling coins skip this check and rely on OnCollide instead.
      if (this.ApplyGravity)
        return;
      if (Scenes.Sandbox.Self.hero.collisionBounds.Intersects(this.collisionBounds))
        this.Collect();
    }

    public override void OnCrushed(Object2D.Facing direction)
    {
      this.kill = true;
      base.OnCrushed(direction);
    }

    private void AddExplodeParticles()
    {
      int num = 2;
      if (this.value == 50)
        num = 3;
      for (int index = 0; index < num; ++index)
      {
        AnimatedParticle particle = new AnimatedParticle(Loader.LoadTexture("Particles/sparkle", Loader.ContentGroup.LEVEL), RNG.NextVector2(this.collisionBounds), 4, 4, MelneTia.Core.Animation.LoopType.InfiniteLoop);
        particle.alphaDecay = 0.1f;
        particle.alpha = 2f;
        particle.angle = (double) RNG.NextFloat(0.0f, 1f) > 0.5 ? 0.0f : 0.78539818525314331f;
        particle.color = Color.White;
        Scenes.Sandbox.Self.particleLayers[4].AddSimpleParticle((Particle) particle);
      }
    }

    public override void OnCollide(Object2D otherObject)
    {
      if (this.kill)
        return;
      if (otherObject is Hero)
        this.Collect();
      base.OnCollide(otherObject);
    }

    public void Collect()
    {
      // Both collision paths lead here, so this guard stops a second credit for the same coin.
      if (this.kill)
        return;
      Save.StageSave.saveInfo.gold += this.value;
      Save.StageSave.saveInfo.totalGold += this.value;

      Scenes.Sandbox.coinsCollected += value;
      // The achievement check uses the values before gold is capped at 9999.
      if (Save.StageSave.saveInfo.totalGold >= 9999 ||
          Save.StageSave.saveInfo.gold >= 999)
      {
        AchievementSystem.Achieve(25);
      }

      if (Save.StageSave.saveInfo.gold >= 9999) Save.StageSave.saveInfo.gold = 9999;
      this.kill = true;
      this.AddExplodeParticles();
      SoundManager.PlaySound("coin", false, ChannelGroupManager.SceneFX).setVolume(0.5f);
    }

    public override void OnCollide(MelneTia.Engine.Tilemap.Tile tile)
    {
      if (ApplyGravity && bounciness > 0f)
        if (tile.collidable && PointCast(Facing.DOWN, tile))
        {
          // Each landing bounces at twice the current bounciness, which then drops by 0.3. That
          // gives speeds of about 2, 1.4, 0.8 and 0.2, after which the coin stays down.
          Velocity.Y = -2f * bounciness;
          bounciness -= 0.3f;
        }
    }

    public void CreateLight()
    {
      light.Color = new Color(243, 232, 62);
      light.Intensity = 0.6f;
      // The light radius follows the coin size: 24 for a plain coin, 35 for a "G" coin.
      light.Scale = new Vector2((float)(size+8));
      light.Enabled = true;
      light.Position = collisionBounds.Center.ToVector2();
      light.ShadowType = Scenes.Sandbox.Self.shadowtype;
      light.CastsShadows = false;
    }

    public Light GetLight()
    {
      light.Scale = new Vector2((float)(size+8));
      light.Position = collisionBounds.Center.ToVector2();
      return (Penumbra.Light)light;
    }

    public void UpdateLight()
    {
      if (!Scenes.Sandbox.Self.EnableLighting)
        return;
      light.Scale = new Vector2((float)(size+8));
      light.Position = collisionBounds.Center.ToVector2();
    }

    public float HookSpeed
    {
      get
      {
        return 1f;
      }
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      // Off-screen coins are not drawn, but Update still runs for them.
      if (!this.onScreen)
        return;
      this.anim.Draw(spriteBatch, this.Position);
    }

    public override void CalculateCollisionBounds()
    {
      // Placed coins compute their bounds once, from Initialize. Falling coins recompute them on
      // every call because they move.
      if (!(this._dirtyCollisionBounds || this.ApplyGravity))
        return;
      // Size times scale: a 1.5 scale on a 16 px coin gives a 24x24 box.
      this.collisionBounds = new Rectangle(this.Position.intX(), this.Position.intY(), (int) ((double) this.size * (double) this.ScaleX), (int) ((double) this.size * (double) this.ScaleY));
      this._dirtyCollisionBounds = false;
    }

    public Rectangle objBounds
    {
      get
      {
        return this.collisionBounds;
      }
    }
  }
}
