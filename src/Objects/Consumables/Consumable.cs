/*
 * Base for shop items with a serialized name and price. The parameterless constructor calls the
 * virtual Init so each item type can set its defaults, and OnConsume is the hook for the item's
 * effect.
 */
using System;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.Serialization;

namespace MelneTia.Objects.Consumables
{
    [Serializable]
    [DataContract]
    public class Consumable
    {
        [DataMember]
        public string name;
        [DataMember]
        public int price;

        public Consumable()
        {
            // Init runs before any subclass constructor body, so an override cannot rely on fields
            // those bodies set.
            this.Init();
        }

        public virtual void Init()
        {
            
        }

        public virtual void OnConsume()
        {

        }

        /// <summary>
        /// This overload calls no Init and only copies name and price.
        /// </summary>
        public Consumable(Consumable consumable)
        {
            name = consumable.name;
            price = consumable.price;
        }
    }
}
