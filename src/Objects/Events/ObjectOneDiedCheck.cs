/*
 * Keeps a switch on while at least one of two named enemies is missing or has HP of 0 or less, and
 * off while both are alive. Both enemies are looked up once in Initialize, and the switch is
 * rewritten after base.Update on every Update.
 */
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;


namespace MelneTia.Objects.Events
{
    class ObjectOneDiedCheck : Object2D
    {
        private Switch switchOneDied;
        private string targetName1;
        private string targetName2;

        private Enemy obj1;
        private Enemy obj2;

        public ObjectOneDiedCheck(Rectangle rect, string target1, string target2, string switchOneDied)
            : base(null)
        {
            this.switchOneDied = SwitchManager.local.GetSwitch(switchOneDied);
            targetName1 = target1;
            targetName2 = target2;
            collisionBounds = rect;
            collidesWithSolid = false;
            ignoresCollision = true;
        }

        public override void Initialize()
        {
             obj1 = Sandbox.Self.GetObjectByName<Enemy>(targetName1);
             obj2 = Sandbox.Self.GetObjectByName<Enemy>(targetName2);
        }


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // For example, obj1 at 3 HP with obj2 not found gives true, and both with positive HP
            // gives false.
            if ((obj1 == null || obj1.HP <= 0) || (obj2 == null || obj2.HP <= 0))
            {
                switchOneDied.value = true;
            }
            else
            {
                switchOneDied.value = false;
            }
        }

        public override void CalculateCollisionBounds() { }
    }
}
