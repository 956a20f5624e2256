/*
 * Defines a trigger that splits its melody names and condition keys on commas. When triggered, it
 * fires the base trigger only if every condition key matches the local switches.
 */
using MelneTia.Engine.Music;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using System;

namespace MelneTia.Objects.Events.Music
{
    class TriggerMelodyEvent : EventTrigger
    {
        string[] melodyNames;
        string[] keys;
        
        public TriggerMelodyEvent(Rectangle area, string melodyName, string conditions, string onFinishTrigger) : base(area, false, onFinishTrigger, true)
        {
            this.melodyNames = melodyName.Split(',');
            this.keys = conditions.Split(',');
        }

        protected override void OnTriggerEvent()
        {
            // Empty keys are skipped, so a blank conditions string means the trigger has no
            // conditions. A key containing '!' requires its switch to be false, and any other key
            // requires true. The whole key, '!' included, is what gets looked up. The first key
            // that does not match cancels the trigger for this call.
            foreach (var key in keys) //verifica se alguma das condi巽es n伋 foi alterada
            {
                if (key == "")
                    continue;

                if (key.Contains('!'))
                {
                    if (SwitchManager.local.GetSwitchValue(key))
                        return;
                }
                else if (!SwitchManager.local.GetSwitchValue(key))
                    return;
            }

            //se chegou aqui as condi巽es eram as corretas

            if (kill)
                return;
            else
                base.OnTriggerEvent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(collisionBounds, Color.DeepSkyBlue);
            }
        }
    }
}
