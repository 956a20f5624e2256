/*
 * A collectible card dropped for a monster type. It pops up, sways while airborne, pulses a glow
 * and throws sparkles. Whether it was picked up is kept in a global save switch named after the
 * type. The constructor removes the card if that switch is already set or if another card of the
 * same type is on the map. Touching the hero sets the switch, so the card is not dropped again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using System;
using System.Diagnostics;
using System.Linq;
using Penumbra;
using MelneTia.Engine.Core.Particles;
using static System.Math;

namespace MelneTia.Objects.GameObjects
{
  internal class Card : DynamicObject
  {
    public Color glowColor = Color.White;
    private Animation animation;
    private int sparkleCounter;
    public string typeName;
    private Vector2 initialPosition;
    private float sinCounter;
    private Texture2D glow;
    public float glowCounter;
    public float glowScale;
    private Switch targetSwitch;

    public Card(Vector2 position, string typeName)
      : base(null)
    {
      targetSwitch = Save.StageSave.saveInfo.globalSwitches.GetSwitch("Card_" + typeName);
      if (targetSwitch.value)
      {
        TraceX.WriteLine("Card Killed : Card already dropped for monster {0}", typeName);
        kill = true;
      }
      if (Scenes.Sandbox.Self.GetObjects<Card>().Any(x => x.typeName == typeName))
      {
        TraceX.WriteLine("Card Killed : Duplicate card found on map", typeName);
        kill = true;
      }
      // The offset is half of the 20x23 frame, so the given point ends up at the card's centre.
      // initialPosition anchors the sideways sway.
      this.initialPosition = this.Position = position + new Vector2(-10f, -11.5f);
      this.animation = new MelneTia.Core.Animation(Loader.LoadTexture("Objects/card", Loader.ContentGroup.LEVEL));
      this.animation.AddAnimationC("idle", 20, 23, 10, 6, MelneTia.Core.Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, (Action) null);
      this.animation.SetAnimation("idle", false);
      this.typeName = typeName;
      this.glow = Loader.LoadTexture("Objects/itemGlow", Loader.ContentGroup.LEVEL);
      // A small upward start with a tenth of normal gravity makes the card pop up and settle
      // slowly.
      this.Velocity.Y = -1.5f;
      this.gravityMultiplier = 0.1f;
    }

    public override void Update(GameTime gameTime)
    {
      this.glowCounter += 0.06f;
      // Scale swings between 0.75 and 1.25. At 0.06 per frame, one pulse lasts about 105 frames.
      this.glowScale = 1f + (float) (Sin((double) this.glowCounter) * 0.25);

      if (!this.OnGround)
      {
        this.sinCounter += 0.1f;
        // The card sways up to 3 px either side of its start X, one cycle every 63 frames or so,
        // and stops swaying once it is on the ground.
        this.Position.X = this.initialPosition.X + (float) (Sin((double) this.sinCounter) * 3.0);
      }
      ++this.sparkleCounter;
      // One sparkle every 8 frames, spawned only while the card is inside the camera bounds.
      if (this.sparkleCounter == 8)
      {
        if (this.collisionBounds.Intersects(Scenes.Sandbox.Self.camera.GetCameraBounds()))
          this.AddParticle();
        this.sparkleCounter = 0;
      }
      this.animation.Update();
      base.Update(gameTime);
    }

    private void AddParticle()
    {
      AnimatedParticle particle = new AnimatedParticle(Loader.LoadTexture("Particles/sparkle", Loader.ContentGroup.LEVEL), RNG.NextVector2(this.collisionBounds) + new Vector2(3.5f, 3.5f), 4, 4, MelneTia.Core.Animation.LoopType.LoopOnce);
      particle.animation.AddAnimationC("sparkleBack", 7, 7, new int[4]{ 0, 1, 2, 3 }, 4, MelneTia.Core.Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, (Action) null);
      particle.animation.SetAnimation("sparkleBack", false);
      particle.velocity = new Vector2(0.0f, RNG.NextFloat(-0.65f, -0.3f));
      // At random, the sparkle is either upright or turned 45 degrees (pi/4 radians).
      particle.angle = (double) RNG.NextFloat(0.0f, 1f) > 0.5 ? 0.0f : 0.78539818525314331f;
      particle.alphaDecay = 0.02f;
      // Each colour channel is random from 150 upward, which gives pale tints.
      particle.color = new Color(RNG.NextInt(150, (int) byte.MaxValue), RNG.NextInt(150, (int) byte.MaxValue), RNG.NextInt(150, (int) byte.MaxValue));
      Scenes.Sandbox.Self.particleLayers[3].AddSimpleParticle((Particle) particle);
    }

    public override void CalculateCollisionBounds()
    {
      this.collisionBounds = new Rectangle(this.Position.intX(), this.Position.intY(), 20, 23);
    }

    public override void OnCollide(Object2D otherObject)
    {
      if (otherObject is Hero)
      {
        this.targetSwitch.value = true;
        this.kill = true;
      }
      base.OnCollide(otherObject);
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      spriteBatch.Draw(this.glow, this.collisionBounds.Center.ToVector2(), new Rectangle?(), this.glowColor * 0.8f * alpha, 0.0f, new Vector2((float) ((double) this.glow.Width / 2.0), (float) ((double) this.glow.Height / 2.0)), this.glowScale, SpriteEffects.None, 0.0f);
      this.animation.Draw(spriteBatch, this.Position);
    }
  }
}
