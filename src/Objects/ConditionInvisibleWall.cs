/*
 * An invisible wall that stays active only while every listed switch is on. The constructor looks
 * the comma-separated switch names up once, and each Update sets Active from them before running
 * the base update.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace MelneTia.Objects
{
    class ConditionInvisibleWall : InvisibleWall
    {
        //--Fields--
        List<Switch> _conditions;

        //--Constructors
        public ConditionInvisibleWall(Rectangle area, bool semiSolid, string conditions, bool ignoreHero) : base(area, semiSolid, true, ignoreHero)
        {
            _conditions = new List<Switch>();
            // An empty string means no conditions, so the wall is always active; splitting it
            // would instead look up one empty switch name.
            if (conditions != "")
            {
                string[] conds = conditions.Split(',');
                foreach (string s in conds)
                {
                    _conditions.Add(SwitchManager.local.GetSwitch(s));
                }
            }
        }
        //--Methods--
        public override void Update(GameTime gameTime)
        {
            int c = _conditions.Count;
            bool verifyCondition = true;
            for (int i = 0; i < c; i++)
            {
                // A single false switch deactivates the wall, so the scan stops there.
                if (!_conditions[i].value)
                {
                    verifyCondition = false;
                    break;
                }
            }
            this.Active = verifyCondition;
            base.Update(gameTime);
        }
    }
}
