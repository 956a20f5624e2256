/*
 * Defines a cutscene that pushes the SuperHero object rightward while easing its Y toward 265 and
 * easing the camera's Y toward 279, with the hero's gravity off until the scene ends. The
 * constructor stops the superhero's dummy control and meteor generation, then schedules two
 * movement phases. The first moves 11 units per frame from 0 to 4000 ms, and the second moves 15
 * per frame until 8000 ms.
 */
using MelneTia.Core;
using MelneTia.Objects;
using MelneTia.Scenes;
using MelneTia.Engine.Music;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Objects.GameObjects;
using Microsoft.Xna.Framework.Input;
using MelneTia.Objects.Events;


namespace MelneTia.Engine.Core
{
    class CutScene81EntraNoBuraco : Cutscene
    {
        SuperHero superHero;
        public CutScene81EntraNoBuraco(Rectangle area,
            string name) :
            base(area, name)
        {
            hero.ApplyGravity = false;

            Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;

            // This takes the first SuperHero found and fails if there is none.
            superHero = Sandbox.Self.GetObjects<SuperHero>()[0];
            superHero.controllingDummy = false;
            superHero.dummy.speed = 0;
            superHero.generateMeteors = false;


            AddEvent(moveHero, 0, 4000);
            AddEvent(moveHero2, 4000, 8000);
        }

        public override void Update(GameTime gameTime)
        {
            // A Lerp factor of 0.03 closes 3% of the vertical gap each frame; for example, Y 379
            // becomes 376 on the way to 279, and X is left unchanged.
            Sandbox.Self.camera.HardsetPosition(Vector2.Lerp(Sandbox.Self.camera.position, new Vector2(Sandbox.Self.camera.position.X, 279), 0.03f));

            base.Update(gameTime);
        }

        void moveHero()
        {
            superHero.Position.Y = superHero.Position.Y.StepTowards(265, 4);
            superHero.dummy.speed = 10;
            // The speed is forced to 10 first, so each call adds 11 to X; moveHero2 adds 15 the
            // same way.
            superHero.Position.X += superHero.dummy.speed + 1;
        }
        void moveHero2()
        {
            superHero.Position.Y = superHero.Position.Y.StepTowards(265, 4);
            superHero.dummy.speed = 10;
            superHero.Position.X += superHero.dummy.speed + 5;
        }

        void setCamera()
        {

        }

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
        }
    }
}
