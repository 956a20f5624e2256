/*
 * Describes one music sub-event that can be serialized. Its comma-separated conditions string is
 * turned into live switches by Initialize. The switch list is excluded from XML, so it must be
 * rebuilt by calling Initialize after loading.
 */
using MelneTia.Scenes;
using static MelneTia.Save;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace MelneTia.Objects.Events.Music
{
    [System.Serializable]
    public class SubEvent
    {
        [XmlIgnore]
        public List<Switch> switchList = new List<Switch>();

        public string tags;
        public string musicID;
        public string eventID;
        public string conditions;

        public void Initialize()
        {
            // Each entry picks a switch source by prefix, and empty entries are skipped. For
            // example, "g_door,s_lever,,boss" adds the global save switch "door", the stage switch
            // "lever" and the local switch "boss".
            string[] conditionsSplit = conditions.Split(',');
            foreach (var c in conditionsSplit)
            {
                if (c.StartsWith("g_"))
                {
                    string cond = c.Remove(0, 2);
                    switchList.Add(StageSave.saveInfo.globalSwitches.GetSwitch(cond));
                }
                else if (c.StartsWith("s_"))
                {
                    string cond = c.Remove(0, 2);
                    switchList.Add(SwitchManager.stage.GetSwitch(cond));
                }
                else if (!string.IsNullOrEmpty(c))
                {
                    switchList.Add(SwitchManager.local.GetSwitch(c));
                }
            }
        }
    }
}
