/*
 * Counts a set of coins in one stage toward a Steam achievement that unlocks when every coin
 * counted on a fresh start is picked up. The static counters are shared by all instances.
 * OnStageStart has to run before the coins are built, because the constructor adds to the total
 * only on a fresh start. A checkpoint restart rolls the count back to a snapshot taken while no
 * checkpoint was active.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneTia.Objects.GameObjects
{
  /// <summary>
  /// Classe de moeda para ser usada apenas para a conquista da Dlc Rick and Morty no Original Sandbox
  /// </summary>
  internal class AchievementCoin : Coin
  {
    /// <summary>
    /// Names of coins taken while checkPoint was 0. Initialize kills any coin found here after a
    /// checkpoint restart.
    /// </summary>
    public static List<string> coinsCollectedName = new List<string>();
    public static int coinAmount;
    public static int coinsCollected;

    // Utilizada para controlar as moedas pegas nos checkpoints para reset correto da achievement
    public static int coinsCollectedBeforeCheckpoint;

    internal static void OnStageStart()
    {
      // Example: 5 coins, 3 taken before the checkpoint and 1 after. On respawn coinsCollected
      // goes back to 3 and those 3 named coins are removed, so 2 more are needed to reach 5.
      if (Scenes.Sandbox.Self.checkPoint == 0)
      {
        AchievementCoin.coinAmount = 0;
        AchievementCoin.coinsCollected = 0;
        AchievementCoin.coinsCollectedName = new List<string>();
        AchievementCoin.coinsCollectedBeforeCheckpoint = 0;
      }
      else
        AchievementCoin.coinsCollected = AchievementCoin.coinsCollectedBeforeCheckpoint;
    }

    public AchievementCoin()
      : base(false, "")
    {
      // Only a fresh start adds to the total, so rebuilding the stage at a checkpoint does not
      // grow coinAmount.
      if (Scenes.Sandbox.Self.checkPoint == 0)
        ++AchievementCoin.coinAmount;
      Console.WriteLine("Inicializou moeda");
    }

    public override void Initialize()
    {
      // The match against coinsCollectedName only works if the coin gets the same objList index
      // each time the stage is built.
      this.name += Scenes.Sandbox.Self.objList.IndexOf((Object2D) this).ToString();
      if (Scenes.Sandbox.Self.checkPoint > 0 && AchievementCoin.coinsCollectedName.Contains(this.name))
        this.kill = true;
      base.Initialize();
    }

    public override void VerifyCollisionWithHero()
    {
      if (this.ApplyGravity)
        return;
      if (Scenes.Sandbox.Self.hero.collisionBounds.Intersects(this.collisionBounds))
      {
        ++AchievementCoin.coinsCollected;
        Console.WriteLine("{0} of {1} coins to achievement", (object) AchievementCoin.coinsCollected, (object) AchievementCoin.coinAmount);
        TraceX.WriteLine("{0} of {1} coins to achievement", (object) AchievementCoin.coinsCollected, (object) AchievementCoin.coinAmount);
        // Pickups made after a checkpoint raise the count but are not recorded, so a respawn drops
        // them.
        if (Scenes.Sandbox.Self.checkPoint == 0)
        {
          AchievementCoin.coinsCollectedName.Add(this.name);
          AchievementCoin.coinsCollectedBeforeCheckpoint = AchievementCoin.coinsCollected;
        }
        // Exact equality, so the achievement fires on the pickup that reaches coinAmount.
        if (AchievementCoin.coinsCollected == AchievementCoin.coinAmount)
        {
          Console.WriteLine("pegou conquista");
          SteamManager.ToggleAchievement("MINECARD_GOD");
        }
        this.Collect();
      }
    }

    public override void OnCollide(Object2D otherObject)
    {
      if (this.kill)
        return;
      Console.WriteLine("Pegou");
      if (otherObject is Hero && (otherObject as Hero).heroInMinecart)
      {
        ++AchievementCoin.coinsCollected;
        TraceX.WriteLine("{0} of {1} coins to achievement", (object) AchievementCoin.coinsCollected, (object) AchievementCoin.coinAmount);
        if (Scenes.Sandbox.Self.checkPoint == 0)
        {
          AchievementCoin.coinsCollectedName.Add(this.name);
          AchievementCoin.coinsCollectedBeforeCheckpoint = AchievementCoin.coinsCollected;
        }
        if (AchievementCoin.coinsCollected == AchievementCoin.coinAmount)
          SteamManager.ToggleAchievement("MINECARD_GOD");
      }
      base.OnCollide(otherObject);
    }
  }
}
