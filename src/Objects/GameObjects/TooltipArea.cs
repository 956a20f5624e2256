/*
 * Shows a defend-command tooltip balloon over the SuperHero while the SuperHero's bounds overlap a
 * fixed area, and fades it out otherwise. Initialize must run before Update, since it finds the
 * SuperHero.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects {
    class TooltipArea : Object2D {
        TooltipBalloon balloon;
        SuperHero shero;

        public TooltipArea(Rectangle area) {
            // Bounds are set once here; CalculateCollisionBounds is overridden as empty, so they
            // are never rebuilt from Position.
            collisionBounds = area;
            balloon = new TooltipBalloon(Sandbox.Self.hero, KeyAction.Command.DEFEND, false);
            balloon.alpha = 0;
            ignoresCollision = true;
            collidesWithSolid = false;
        }

        public override void Initialize() {
            base.Initialize();
            shero = Sandbox.Self.GetObjects<SuperHero>()[0];
        }

        public override void CalculateCollisionBounds() {
        }

        public override void Update(GameTime gameTime) {
            // Fades out by 0.05 on every update, while the overlap check then steps up by 0.1.
            // Inside the area, alpha rises by a net 0.05 per update, going 0.1, 0.15 and so on.
            balloon.alpha = balloon.alpha.StepTowards(0, 0.05f);
            balloon.Update(gameTime);
            VerifyCollisionWithHero();
            base.Update(gameTime);
        }

        public void VerifyCollisionWithHero() {
            if (shero.collisionBounds.Intersects(collisionBounds)) {
                balloon.attachedObject = shero;
                balloon.alpha = balloon.alpha.StepTowards(1, 0.1f);
            }
        }

        public override void Draw(SpriteBatch spriteBatch) {
            balloon.Draw(spriteBatch);
        }
    }
}
