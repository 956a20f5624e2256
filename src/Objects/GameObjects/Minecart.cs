/*
 * A parked minecart that turns into a rideable one when the hero touches it. On contact, if the
 * hero is not already riding, it may grant its achievement, spawns a MinecartHero of the matching
 * kind at its own position, attaches the hero to it and marks itself for removal. The constructor
 * picks the sprite, flip and draw offset from the stone and alien flags.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core.Objects;
using Microsoft.Xna.Framework.Input;
using FMOD;

namespace MelneTia.Objects.GameObjects
{
    class Minecart  : Object2D
    {
        public bool Flipped;
        public bool Stone;
        public bool alien;
        public bool OnInitialPosition;

        bool _haveAchievement;
        int _achievementID;
        /// <summary>
        /// The base texture is picked by GetTexture before the body runs, so the alien flag wins
        /// over stone for the sprite as well as for the spawned cart.
        /// </summary>
        public Minecart(Vector2 position, bool flipped, int achievementID,bool haveAchievement = false, bool stone = false, bool alien = false) :base(GetTexture(stone,alien))
        {
            Flipped = flipped;
            Stone = stone;
            this.alien = alien;
            _haveAchievement = haveAchievement;
            _achievementID = achievementID;
            if (flipped)
                effect = SpriteEffects.FlipHorizontally;
            else
                effect = SpriteEffects.None;

            // The stored position is shifted from the given point, so a spawn at (100, 200) sits
            // at (148, 226); the spawned MinecartHero starts from this shifted position.
            Position = position + new Vector2(48, 26);                   
            
            OnInitialPosition = true;

            if (alien)
            {
                // Alien carts are drawn 11 pixels higher than the other kinds.
                drawOffset.Y = -11;
            }

        }


        /// <summary>
        /// Alien takes precedence over stone; with neither flag the plain cart texture is used.
        /// </summary>
        public static Texture2D GetTexture(bool stone, bool alien)
        {
            if (alien)
                return Loader.LoadTexture("Objects/minecart_alien_1");
            return Loader.LoadTexture(stone ? "Objects/Stone-minecart" : "Objects/minecart1");
        }
        public override void CalculateCollisionBounds()
        {
            // Square 32×32 box centred on Position.
            collisionBounds = new Rectangle((int)Position.X - 16, (int)Position.Y - 16, 32, 32);
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is Hero)
            {
                Hero hero = (Hero)otherObject;

                // Without this check, touching another parked cart while riding would spawn a
                // second riding cart.
                if (hero.heroInMinecart == false)
                {
                    AttachToMinecart();
                }
            }
            base.OnCollide(otherObject);
        }

        /// <summary>
        /// The steps run in a fixed order: the achievement fires first, then the kind is picked
        /// (alien before stone, default otherwise), then the hero is attached before the new cart
        /// joins the scene. Finally the parked cart is killed so it cannot trigger again.
        /// </summary>
        void AttachToMinecart()
        {
            if (_haveAchievement)
            {
                AchievementSystem.Achieve(_achievementID);
            }

            MinecartHero minecart;
            if (alien)
                minecart = new MinecartHero(MinecartHero.MinecartType.Alien);
            else if (Stone)
                minecart = new MinecartHero(MinecartHero.MinecartType.Stone);
            else
                minecart = new MinecartHero(MinecartHero.MinecartType.Defaut);

            minecart.Position = Position;

            minecart.AttachPlayer();
            Scenes.Sandbox.Self.AddObject(minecart);

            kill = true;
            OnInitialPosition = false;

            return;
        }

    }
}
