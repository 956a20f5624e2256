/*
 * Mirrors whether a named Enemy is alive into two switches that are always opposite. The enemy is
 * looked up once in Initialize. On each Update, if no enemy was found or its HP is 0 or less,
 * alive is turned off and dead on; otherwise the reverse.
 */
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;


namespace MelneTia.Objects.Events
{
    class ObjectAliveCheck : Object2D
    {
        private Switch alive;
        private Switch dead;
        private string targetName;
        
        private Enemy obj;

        public ObjectAliveCheck(Rectangle rect, string target, string switchAlive, string switchDead)
            : base(null)
        {
            alive = SwitchManager.local.GetSwitch(switchAlive);
            dead = SwitchManager.local.GetSwitch(switchDead);
            targetName = target;
            // The rectangle stays as set, because CalculateCollisionBounds is emptied below.
            collisionBounds = rect;
            ignoresCollision = true;
            collidesWithSolid = false;
        }

        public override void Initialize()
        {
            obj = Sandbox.Self.GetObjectByName<Enemy>(targetName);
        }


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // A missing target counts as dead, so a wrong name gives alive off and dead on from
            // the first Update.
            if (obj == null || obj.HP <= 0)
            {
                alive.value = false;
                dead.value = true;
            }
            else
            {
                alive.value = true;
                dead.value = false;
            }
                
        }

        public override void CalculateCollisionBounds() { }
    }
}
