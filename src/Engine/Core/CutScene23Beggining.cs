/*
 * Opening idle for this stage. On a fresh start the hero is placed at X -260 with no velocity and
 * taps its foot at 5000, 7000 and 9000, and an empty event at 10000 is the latest entry. From a
 * checkpoint above 0 the cutscene ends at once. Both paths trigger "Wall2", and the end also
 * restores idle and gravity.
 */
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using MelneTia.Core;
using MelneTia.Scenes;

namespace MelneTia.Engine.Core
{
    class CutScene23Beggining : Cutscene
    {
        public CutScene23Beggining(Rectangle area, string name) : base(area, name)
        {
            if (Sandbox.Self.checkPoint > 0)
            {
                cutSceneEnded = true;
                Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
                return;
            }
            hero.ApplyGravity = true;
            hero.Position.X = -260;
            hero.Velocity = Vector2.Zero;
            eventList.Add(new CutsceneEvent(() => { hero.ChangeState("idle_batendo_pe", true); }, 5000));
            eventList.Add(new CutsceneEvent(() => { hero.ChangeState("idle_batendo_pe", true); }, 7000));
            eventList.Add(new CutsceneEvent(() => { hero.ChangeState("idle_batendo_pe", true); }, 9000));
            eventList.Add(new CutsceneEvent(() => {}, 10000));

        }
        public override void OnCutsceneEnd()
        {
            hero.ChangeState("idle", true);
            hero.ApplyGravity = true;
            Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
        }
    }
}
