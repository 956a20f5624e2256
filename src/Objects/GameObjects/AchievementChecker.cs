/*
 * Grants an achievement when the hero enters an area while every listed condition switch is on.
 * Each entry is checked once. A failed check stays spent until the local switch
 * "resetAchievement<index>" is set. That switch re-arms the check and is cleared in the same step.
 * Once earned, the achievement is never checked again.
 */
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects
{
    class AchievementChecker : Object2D
    {
        int _achievementIndex;
        Hero _hero;
        bool _checkedAchievement;
        bool _earnedAchievement;
        List<Switch> _conditions;
        Switch _resetCondition;


        public AchievementChecker(Rectangle area, string achievementIndex, string conditions) : base(null)
        {
            collisionBounds = area;
            ignoresCollision = true;
            _earnedAchievement = false;
            
            _conditions = new List<Switch>();
            if (conditions != "")
            {
                string[] conditionSplit = conditions.Split(',');
                foreach (var c in conditionSplit)
                {
                    _conditions.Add(SwitchManager.local.GetSwitch(c));
                }
            }

            // The index is required and must be numeric, because Convert.ToInt32 throws on text
            // that is not a number.
            if (achievementIndex == "")
                throw new Exception("Achivement index is invalid");

            _achievementIndex = Convert.ToInt32(achievementIndex);

            ignoresCollision = true;
            collidesWithSolid = false;
            // For index "3", this is the local switch "resetAchievement3".
            _resetCondition = SwitchManager.local.GetSwitch("resetAchievement" + _achievementIndex);
        }

        public override void Initialize()
        {
            // The hero is captured here, so Update relies on Initialize having run first.
            _hero = Sandbox.Self.hero;
            base.Initialize();
        }

        public override void CalculateCollisionBounds()
        {
        }

        public override void Update(GameTime gameTime)
        {
            if (_earnedAchievement) //do not check it after earning it the first time
                return;

            // The reset switch is consumed here, so one set of it re-arms exactly one more check.
            if(_resetCondition.value)
            {
                _checkedAchievement = false;
                _resetCondition.value = false;
            }

            if (_checkedAchievement)
                return;

            if (this.collisionBounds.Intersects(_hero.collisionBounds))
                CheckAchievment();

            base.Update(gameTime);
        }

        void CheckAchievment()
        {
            // Marked as checked before the conditions are tested, so a failed check is not retried
            // while the hero stays in the area. With no conditions, the achievement is granted on
            // the first entry.
            _checkedAchievement = true;
            foreach (var c in _conditions)
            {
                if (!c.value)
                    return;
            }

            _earnedAchievement = true;
            AchievementSystem.Achieve(_achievementIndex);
        }

        void ResetAchievement()
        {
            _checkedAchievement = false;
        }
    }
}
