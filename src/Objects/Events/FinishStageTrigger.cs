/*
 * Closes out a world when the hero enters the area or TriggerOn is called. It unlocks the next
 * world, sets the world's beaten switch, makes the stage save current and writes it. It then
 * queues the stage change with the given starting transition value.
 */
namespace MelneTia.Objects.Events;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;

class FinishStageTrigger : EventTrigger
{
    bool fast;
    float baseAlpha;
    public FinishStageTrigger(Rectangle area, bool fast, float baseAlpha = 0) : base(area)
    {
        this.fast = fast;
        this.baseAlpha = baseAlpha;
    }
    public void TriggerOn() {
        OnTriggerEvent();
    }
    protected override void OnTriggerEvent()
    {
        base.OnTriggerEvent();

        Sandbox.Self.nextWorld = Sandbox.Self.currentWorld;
    
        // For world 2 with 2 worlds unlocked, worldsUnlocked becomes 3; this step never lowers it.
        if (Sandbox.Self.nextWorld + 1 > Save.StageSave.saveInfo.worldsUnlocked)
        {
            Save.StageSave.saveInfo.worldsUnlocked = Sandbox.Self.nextWorld+1;
        }
        Save.StageSave.saveInfo.globalSwitches.SetSwitch("world" + Sandbox.Self.currentWorld.ToString() + "Beaten", true);
        
        Save.CurrentSave = Save.StageSave;
        Save.SaveGame();

        // nextWorld is overwritten here, so the unlock check above has to come first.
        Sandbox.Self.nextStage = -2;
        if (Sandbox.Self.currentWorld != 0)
            Sandbox.Self.nextWorld = -2;
        else
            Sandbox.Self.nextWorld = -1;
        Sandbox.Self.checkPoint = 0;
        Sandbox.Self.changingStage = true;
        Sandbox.Self.transitionCounter = baseAlpha;

        MelneTia.src.Engine.StageTimeCounter.StopTime();
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
        base.Draw(spriteBatch);
    }
}
