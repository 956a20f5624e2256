/*
 * Counts enemy kills during a tornado or avalanche event and awards an achievement at a set count.
 * While the hero is inside the area the counter is zeroed every frame, so counting effectively
 * starts once the hero leaves.
 */
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.GameObjects
{
    class MassacreEventAchievement : Object2D
    {


        private Hero _hero;

        /// <summary>
        /// Static, so all instances share one count, and the most recently constructed instance
        /// decides eventType.
        /// </summary>
        private static int eventEnemiesKilled;

        private static EventType eventType;

        enum EventType
        {
            Tornado,Avalanche
        }

        public MassacreEventAchievement(Rectangle area, int type) : base(null)
        {
            collisionBounds = area;
            // 0 means Tornado and 1 means Avalanche; any other value matches no case and awards
            // nothing.
            eventType = (EventType)type;
        }

        public override void Initialize()
        {
            _hero = Sandbox.Self.hero;
            base.Initialize();
        }

        public override void CalculateCollisionBounds()
        {
           
        }

        public override void Update(GameTime gameTime)
        {
            if (collisionBounds.Intersects(_hero.collisionBounds))
            {

                Reset();

            }

            base.Update(gameTime);
        }


        private void Reset()
        {
            eventEnemiesKilled = 0;
        }

        public static void KilledEventEnemy()
        {
            eventEnemiesKilled++;
            switch (eventType)
            {
                case EventType.Tornado:
                    // An equality check, so the award fires only when the count reaches exactly 20
                    // and not on later kills.
                    if (eventEnemiesKilled == 20)
                    {
                       AchievementSystem.Achieve(36);
                    }
    
                        break;
                case EventType.Avalanche:
                    if (eventEnemiesKilled == 4)
                    {
                        AchievementSystem.Achieve(37);
                    }

                        break;
            }
            
        }


    }
}
