/*
 * Marks a numbered respawn point. The hero starts at the checkpoint whose index matches the stored
 * one, and touching a checkpoint stores its index and snapshots the stage save into
 * checkPointSave. Unsilenced checkpoints also place a flag object and drive it.
 */
namespace MelneTia.Objects.Events;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Platforms;

class Checkpoint : EventTrigger
{
    int index;
    bool silenced;
    CheckPointFlag flag;

    public Checkpoint(Rectangle area, int index, bool silenced) : base(area)
    {
        this.index = index;
        this.silenced = silenced;
        if (!silenced)
        {
            flag = new CheckPointFlag(index);
            // The flag stands on the bottom centre of the trigger area.
            flag.Position = new Vector2(collisionArea.Center.X, collisionArea.Bottom);
            Sandbox.Self.AddObject(flag);
        }
        ignoreCollisionWith.Add(typeof(Coin));
        ignoreCollisionWith.Add(typeof(InvisibleWall));
        ignoreCollisionWith.Add(typeof(FallingPlatform));
        ignoreCollisionWith.Add(typeof(MusicNote));
    }

    // O heroi comeca no checkpoint de onde a fase foi carregada
    public override void Initialize()
    {
        if (index == Sandbox.Self.checkPoint)
            Sandbox.Self.hero.Position = collisionArea.Center.ToVector2();
    }

    protected override void OnTriggerEvent()
    {
        Sandbox.Self.checkPoint = index;
        base.OnTriggerEvent();
        if (!silenced)
            flag.doTheThing();

        // The snapshot uses the current save's slot with StageSave's info passed through Clone.
        Save.checkPointSave = new Save(Save.CurrentSave.saveSlot);   
        Save.checkPointSave.saveInfo = Save.StageSave.saveInfo.Clone();

    }
}
