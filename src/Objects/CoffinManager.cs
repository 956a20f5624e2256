/*
 * Maps each CoffinSpotID to an index in one shared array of coffin spots, so callers can open,
 * close or bomb one spot, close all the others, list the closed ones, or find the closed one
 * nearest the hero. Each state change first checks IsClosed, so a spot is only sent toward a state
 * it isn't already in.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Objects.Enemies;
using MelneTia.Engine.Core;

namespace MelneTia.Objects
{
    class CoffinManager
    {
        public enum CoffinSpotID { MIDDLE, RIGHT, LEFT, TOP_RIGHT, TOP_LEFT };
        /// <summary>
        /// Indexed by CoffinSpotID ordinal (MIDDLE 0 through TOP_LEFT 4), so the array must follow
        /// that order and hold at least five spots.
        /// </summary>
        private CoffinSpot[] coffins;

        public CoffinManager(CoffinSpot[] coffins)
        {
            this.coffins = coffins;
        }

        public void CloseAllButOne(CoffinSpotID coffinSpotID)
        {
            for (int i = 0; i < this.coffins.Length; i++)
            {
                // Leaves the given spot and any spot that is already closed untouched.
                if ((int)coffinSpotID != i && !coffins[i].IsClosed)
                {
                    this.coffins[i].ChangeState("fechando");
                }
            }
        }

        public void CloseOne(CoffinSpotID coffinSpotID, bool withAnimation = true)
        {
            if (!this.coffins[(int)coffinSpotID].IsClosed)
            {
                this.coffins[(int)coffinSpotID].ChangeState(withAnimation ? "fechando" : "fechado");
            }
        }

        public void OpenOne(CoffinSpotID coffinSpotID, bool withAnimation = true)
        {
            if (this.coffins[(int)coffinSpotID].IsClosed)
            {
                this.coffins[(int)coffinSpotID].ChangeState(withAnimation ? "abrindo" : "aberto");
            }
        }

        public void BombCoffin(CoffinSpotID coffinSpotID)
        {
            if (this.coffins[(int)coffinSpotID].IsClosed)
            {
                this.coffins[(int)coffinSpotID].ChangeState("bomba");
            }
        }

        public List<CoffinSpotID> GetClosedDoorsIDs()
        {
            List<CoffinSpotID> closedPoints = new List<CoffinSpotID>();

            for (int i = 0; i < this.coffins.Length; i++)
            {
                if (this.coffins[i].IsClosed)
                {
                    closedPoints.Add((CoffinSpotID)i);
                }
            }

            return closedPoints;
        }

        public Vector2 GetAnimationPosition(CoffinSpotID coffinSpotID)
        {
            // Shifts the stored animation point one unit up (negative Y).
            return coffins[(int)coffinSpotID].animationPos + new Vector2(0, -1);
        }

        public CoffinSpot GetClosestCoffinToHero(out float distance)
        {
            var heroPos = Scenes.Sandbox.Self.hero.Position;
            var closestDistance = float.MaxValue;
            CoffinSpot targetCoffin = null;

            for (int i = 0; i < this.coffins.Length; i++)
            {
                // Only closed spots count, so with none closed it returns null and distance
                // float.MaxValue. The strict < below keeps the earlier index on ties: closed spots
                // 5 and 10 away give the first, with distance 5.
                if (!this.coffins[i].IsClosed) continue;

                float newDistance = Vector2.Distance(this.coffins[i].Position, heroPos);

                if (newDistance < closestDistance)
                {
                    closestDistance = newDistance;
                    targetCoffin = this.coffins[i];
                }
            }

            distance = closestDistance;

            return targetCoffin;
        }
    }
}
