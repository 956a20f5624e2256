/*
 * Plays the level's opening walk. Unless a checkpoint has been reached, the hero is shifted 370
 * units left, walks right from 3985 to 7185 ms, and then stops in the "assustado2" state. Both the
 * skipped path and the normal end trigger Wall2.
 */
namespace MelneTia.Engine.Core
{
    class CutScene91Beggining : Cutscene
    {
        public CutScene91Beggining(Microsoft.Xna.Framework.Rectangle area, string name)
            : base(area, name)
        {
            // Past a checkpoint the scene is marked ended at once, but Wall2 still has to be
            // triggered, as it is at the normal end.
            if (Scenes.Sandbox.Self.checkPoint > 0)
            {
                cutSceneEnded = true;
                Scenes.Sandbox.Self.GetObjectByName<MelneTia.Objects.InvisibleWall>("Wall2").Trigger();
                return;
            }

            hero.ApplyGravity = true;
            // The hero's velocity is zeroed right after the shift, so the walk starts from rest.
            hero.Position.X -= 370;
            hero.Velocity = Microsoft.Xna.Framework.Vector2.Zero;

            commandList.Add(new CutsceneCommand(MelneTia.Core.KeyAction.Command.RIGHT, 3985, 7185));
            AddEvent(() =>
            {
                hero.ChangeState("assustado2", false);
                hero.Velocity.X = 0;
            }, 7185);
            AddEvent(() => {
            }, 8200);
        }

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            hero.ChangeState("idle", true);
            Scenes.Sandbox.Self.GetObjectByName<MelneTia.Objects.InvisibleWall>("Wall2").Trigger();
        }
    }
}
