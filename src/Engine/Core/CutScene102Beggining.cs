/*
 * Scripts an opening sequence on a fixed millisecond timeline. The hero fades in and walks right
 * in short bursts, the princess walks ahead, and a camera dummy eases between them. Then the
 * glitched wall is triggered, the hero falls and looks up, and the princess leaves alone and is
 * hidden. The camera's linkedObject passes between _cameraDummy, the hero and the princess, and
 * OnCutsceneEnd links it back to the hero. With a checkpoint above 0, the constructor ends the
 * cutscene before scheduling anything.
 */
using System;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using MelneTia.Objects.NPCs;
using MelneTia.Objects.GameObjects;
using MelneTia.Core;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core
{
    class CutScene102Beggining : Cutscene
    {
        /// <summary>
        /// Cutscene times in milliseconds, used as event and command start or end times; some other
        /// times below are written as literals.
        /// </summary>
        const int HeroiSaiDaPorta = 0;
        const int HeroiAndaPouco = 2823;
        const int PrincesaAndaBastante = 10600;
        const int PrincesaSegueDireita = 14118;
        const int HeroiAndaAteArmadilha = 19895;
        const int ChaoBuga = 23650;
        const int PrincesaViraAssustada = 23750;
        const int HeroiCaidoETriste = 25412;
        const int PrincesaVaiSozinha = 31412;
        const int FimDaCutscene = 36412;

        Princesa _princesa;
        GlitchedWall _glitchedWall;
        /// <summary>
        /// Created and added before the checkpoint check, so it exists even when the sequence is
        /// skipped.
        /// </summary>
        Object2D _cameraDummy;

        public CutScene102Beggining(Rectangle area, string name) : base(area, name)
        {
            _cameraDummy = new Object2D();
            Scenes.Sandbox.Self.AddObject(_cameraDummy);

            // Skips the sequence: ends the cutscene, triggers "Wall2" and returns before the
            // princess, the wall or any event is set up.
            if (Scenes.Sandbox.Self.checkPoint > 0)
            {
                cutSceneEnded = true;
                //SAVE POINT GAMBIARREIRO
                Scenes.Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
                return;
            }

            _princesa = Scenes.Sandbox.Self.GetObjectByName<Princesa>("PrincesaBeggining");
            _glitchedWall = Scenes.Sandbox.Self.GetObjectByName<GlitchedWall>("GlitchedWall0");

            Scenes.Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;
            // Later events call GlitchWall and read ignoresCollision, so a missing wall fails here
            // at construction.
            if (_glitchedWall == null) throw new Exception("GlitchedWall is not present in level");

            Object2D dummy = new Object2D();
            Scenes.Sandbox.Self.AddObject(dummy);

            hero.ApplyGravity = true;
            hero.animation.flippedHorizontally = true;
            // The fade starts at 0.2; SairDaPorta adds 0.006 per call, so reaching 1 takes about
            // (1 - 0.2) / 0.006 ≈ 134 calls.
            hero.animation.alpha = 0.2f;
            hero.IgnoreHeroBlink = true;
            hero.Position.X += 16f;
            hero.ChangeState("walkingOut", false);

            // SairDaPorta runs from 0 to 2823 ms, and the first RIGHT command starts exactly when
            // that window closes.
            eventList.Add(new CutsceneEvent(SairDaPorta, HeroiSaiDaPorta, HeroiAndaPouco));
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, HeroiAndaPouco, 3323));
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 5923, 6423));

            AddEvent(MovePrincessToRight, PrincesaAndaBastante);
            AddEvent(StopPrincess, 12400);

            AddEvent(() => 
            {
                // Snaps the dummy onto the hero before linking the camera to it, so the handover
                // does not jump the view.
                _cameraDummy.Position = hero.Position;
                Scenes.Sandbox.Self.cameraManager.linkedObject = _cameraDummy;
                Scenes.Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED; 
            }, PrincesaSegueDireita);

            AddEvent(
                () => 
                {
                    // The target sits 57% of the way from hero to princess, and each call moves
                    // the dummy 3% of the remaining gap. Example: hero at x 0 and princess at x
                    // 100 give r = 57, so a dummy at 0 moves to 1.71.
                    Vector2 r = Vector2.Lerp(hero.Position, _princesa.Position, 0.57f);
                    _cameraDummy.Position = Vector2.Lerp(_cameraDummy.Position, r, 0.03f); 
                }, 
            PrincesaSegueDireita, 23095);

            AddEvent(MovePrincessToRight, PrincesaSegueDireita);
            AddEvent(StopPrincess, 17818);

            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 14418, 14918));
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, HeroiAndaAteArmadilha, 23095));

            AddEvent(() => { _glitchedWall.GlitchWall(); }, ChaoBuga);

            AddEvent(() => 
            {
                // Polled from 23650 to 24150 ms; the state check keeps ChangeState from restarting
                // the fall on every call once it has begun.
                if (_glitchedWall.ignoresCollision && hero.currentState.name != "caindo_de_alto")
                {
                    hero.ChangeState("caindo_de_alto", false);
                    hero.Velocity = Vector2.Zero;
                }
            }, ChaoBuga, 24150);

            AddEvent(() => { _princesa.TurnLeft(); }, PrincesaViraAssustada);            
            AddEvent(() => { _princesa.Velocity.Y = -2f; }, PrincesaViraAssustada);
            // At 23850 ms the camera follows the hero directly during the fall, with a controller
            // vibration.
            AddEvent(() => 
            {
                Scenes.Sandbox.Self.cameraManager.linkedObject = hero;
                Scenes.Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;
                MelneTia.Core.Controller.VibrateController(20f);
            }, 23850);

            AddEvent( () => 
            {
                _cameraDummy.Position = hero.Position;
                Scenes.Sandbox.Self.cameraManager.linkedObject = _cameraDummy;
                Scenes.Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED; 
            }, HeroiCaidoETriste + 500);
            AddEvent(() => { hero.ChangeState("olhandoCima", true); }, HeroiCaidoETriste + 500);
            AddEvent(() => { hero.ChangeState("cutscene-apatico", true); }, 27412);
            // From 25912 to 27412 ms, each call lifts the dummy 0.7 units, panning the view upward
            // above the fallen hero.
            AddEvent(() => { _cameraDummy.Position.Y -= 0.7f; }, HeroiCaidoETriste + 500, 27412);
            AddEvent(
                () => 
                {
                    // The camera follows the princess 400 ms before she turns right.
                    Scenes.Sandbox.Self.cameraManager.linkedObject = _princesa; 
                
                }, PrincesaVaiSozinha - 400);

            AddEvent(() => { _princesa.TurnRight(); }, PrincesaVaiSozinha);
            AddEvent(MovePrincessToRight, PrincesaVaiSozinha + 3000);
            AddEvent(() => { _princesa.visible = false; }, FimDaCutscene);
        }

        /// <summary>
        /// Each call raises alpha by 0.006. On reaching 1, it clamps alpha, re-enables the blink,
        /// unflips the sprite and sets idle; later calls within the window repeat that branch.
        /// </summary>
        void SairDaPorta()
        {
            hero.animation.alpha += 0.006f;
            if (hero.animation.alpha >= 1f)
            {
                hero.IgnoreHeroBlink = false;
                hero.animation.alpha = 1;
                hero.animation.flip = SpriteEffects.None;
                hero.ChangeState("idle", false);
            }
        }

        void MovePrincessToLeft()
        {
            _princesa.VirtualHorizontalAnalogicStickX = -1f;
        }

        void MovePrincessToRight()
        {
            _princesa.VirtualHorizontalAnalogicStickX = 1f;
        }

        void StopPrincess()
        {
            _princesa.VirtualHorizontalAnalogicStickX = 0f;
        }

        /// <summary>
        /// Restores gravity, the forward camera state without override, and the hero as the camera
        /// target.
        /// </summary>
        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            hero.ChangeState("idle", true);
            Scenes.Sandbox.Self.cameraManager.horizontalState = CameraManager.HorizontalState.FORWARD;
            Scenes.Sandbox.Self.cameraManager.overrideHorizontalState = null;
            Scenes.Sandbox.Self.cameraManager.linkedObject = hero;
            hero.ChangeState("Idle", false);
        }
    }
}
