/*
 * Spawns four Wizard enemies at fixed positions, half a second apart, between 3000 and 4500 ms of
 * cutscene time.
 */
using Microsoft.Xna.Framework;
using MelneTia.Scenes;
using MelneTia.Core;

namespace MelneTia.Engine.Core
{
    class Cutscene71Mages : Cutscene
    {
        int mageCount;

        public Cutscene71Mages(Rectangle area, string name) : base(area, name)
        {
            // AddMages is called across 3000 to 4600 ms. The event at 5000 has an empty action.
            AddEvent(AddMages, 3000, 4600);
            AddEvent(delegate {;}, 5000);
        }

        void AddMages()
        {
            // mageCount makes each spawn happen once and in order. At 3600 ms with count 1, only
            // the second wizard is added. If the first call instead came at 3600 ms with count 0,
            // the first and second would both spawn in that one call.
            if(cutsceneTime.TotalMilliseconds > 3000 && mageCount == 0)
            { 
                Sandbox.Self.AddObject(new MelneTia.Objects.Enemies.Wizard(new Vector2(16648, 954), false));
                mageCount++;
            }
            if (cutsceneTime.TotalMilliseconds > 3500 && mageCount == 1)
            {
                Sandbox.Self.AddObject(new MelneTia.Objects.Enemies.Wizard(new Vector2(16992, 954),false));
                mageCount++;
            }
            if (cutsceneTime.TotalMilliseconds > 4000 && mageCount == 2)
            {
                Sandbox.Self.AddObject(new MelneTia.Objects.Enemies.Wizard(new Vector2(16902, 844),false));
                mageCount++;
            }
            if (cutsceneTime.TotalMilliseconds > 4500 && mageCount == 3)
            {
                Sandbox.Self.AddObject(new MelneTia.Objects.Enemies.Wizard(new Vector2(16738, 844),false));
                mageCount++;
            }
        }
    }
}
