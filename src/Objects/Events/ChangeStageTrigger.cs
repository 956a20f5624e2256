/*
 * Ends the current stage and queues the given world and stage when the hero enters the area,
 * unless the deactivate flag, which Trigger toggles, blocks it. It resets the checkpoint and stops
 * the stage timer. When leaving a non-zero stage, it also records the score and the beaten
 * switches.
 */
namespace MelneTia.Objects.Events;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;

class ChangeStageTrigger : EventTrigger
{
    int world;
    int stage;
    bool deactivate;
    public ChangeStageTrigger(Rectangle area, int world, int stage, bool deactivate) : base(area)
    {
        this.world = world;
        this.stage = stage;
        this.deactivate = deactivate;
    }

    protected override void OnTriggerEvent()
    {
        if (Sandbox.Self.hero.currentHP <= 0  && !Sandbox.Self.hero.fakingDeath) return; // é para evitar o teletransporte quando o char morre.
        if (deactivate) return;
        
        base.OnTriggerEvent();

        Sandbox.Self.StageEnded = true;
        Sandbox.Self.nextStage = stage;
        Sandbox.Self.nextWorld = world;
        Sandbox.Self.checkPoint = 0;
        if (Sandbox.Self.currentStage != 0)
        {
            Sandbox.Self.scoreboard.CalculateFinalScore();
            SwitchManager.local.SetSwitch("ChangeStageTrigger", true);
            // For world 2 stage 3 the global switch name is act23Beaten.
            Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("act" + Sandbox.Self.currentWorld.ToString() + Sandbox.Self.currentStage.ToString() + "Beaten", true);
        } else {
            // Leaving stage 0 sets changingStage directly and skips scoring.
            Sandbox.Self.changingStage = true;
        }
        MelneTia.src.Engine.StageTimeCounter.StopTime();
    }

    public override void Trigger()
    {
        deactivate = !deactivate;
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
        base.Draw(spriteBatch);
    }
}
