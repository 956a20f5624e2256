/*
 * Gives NPCs a state machine keyed by name: each state pairs an update delegate with the animation
 * of the same name, ChangeState switches both together, and Update runs the current state's
 * delegate before the base object update. A subclass must enter a state before its first update,
 * because currentState starts out null.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core.Objects;
using MelneTia.Core;

namespace MelneTia.Objects.NPCs
{
    abstract class Character:AnimatedDynamicObject
    {
        Hero.HeroState currentState;
        /// <summary>
        /// Dictionary.Add throws on a duplicate name, and the lookup in ChangeState throws
        /// KeyNotFoundException for a name never added, so every state must be added before it is
        /// entered.
        /// </summary>
        Dictionary<string, Hero.HeroState> states = new Dictionary<string, Hero.HeroState>();
        public Character(Texture2D spriteSheet):base(null,new Animation(spriteSheet))
        {

        }
        public override void Update(GameTime gameTime)
        {
            currentState.Update();
            base.Update(gameTime);
        }

        public virtual void ChangeState(string state)
        {
            currentState = states[state];
            animation.SetAnimation(state,false);
        }

        protected virtual void AddState(string name,Action updateMethod)
        {
            states.Add(name, new Hero.HeroState(name, updateMethod));
        }
    }
}
