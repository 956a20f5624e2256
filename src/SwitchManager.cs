/*
 * Keeps a dictionary of named boolean switches, keyed by name, that SaveInfo carries into the save
 * file; GetSwitch creates missing switches on lookup and turns a leading "!" into an inverted
 * NotSwitch view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace MelneTia
{
    [Serializable()]
    [DataContractAttribute(Namespace = "a")]
    public class SwitchManager
    {
        [DataMember]
        public Dictionary<string, Switch> switchList= new Dictionary<string, Switch>();

        [IgnoreDataMember]
        public static SwitchManager local;

        [IgnoreDataMember]
        public static SwitchManager stage;

        /// <summary>
        /// Updates the existing switch in place, so references returned earlier by GetSwitch see
        /// the change.
        /// </summary>
        public void SetSwitch(string key, bool value = true)
        {
            if (switchList.ContainsKey(key))
                switchList[key].value = value;
            else
                switchList.Add(key, new Switch(key, value));
        }

        public bool GetSwitchValue(string key)
        {
            return switchList.ContainsKey(key) && switchList[key].value;
        }

        /// <summary>
        /// Splits on commas without trimming and skips empty entries, e.g. "a,,!b" returns switch a
        /// and an inverted view of b.
        /// </summary>
        public List<Switch> GetSwitches(string names)
        {
            List<string> swNames = names.Split(',').ToList();
            List<Switch> list= new List<Switch>();
            foreach (var item in swNames)
            {
                if (item != "")
                    list.Add(GetSwitch(item));
                
            }
            return list;
        }

        /// <summary>
        /// Searches by switch name, not key; an unknown name is added as false, so "!door" on an
        /// empty list adds door and returns a view reading true.
        /// </summary>
        public Switch GetSwitch(string name)
        {
            bool isNot = name.StartsWith("!");
            if (isNot)
            {
                name = name.Remove(0, 1);
            }
            foreach (var item in switchList.Values)
            {
                if (item.name == name)
                {
                    if (isNot)
                    {
                        return new NotSwitch(item);
                    }
                    else
                    {
                        return item;
                    }
                }
            }
            Switch s = new Switch(name, false);
            switchList.Add(name, s);
            if (isNot)
            {
                return new NotSwitch(s);
            }
            return s;
        }

        /// <summary>
        /// Copies each switch into a new Switch object, so changes to the clone never reach the
        /// original.
        /// </summary>
        public SwitchManager Clone()
        {
            var sw = new SwitchManager();
            foreach (var item in switchList)
            {
                sw.switchList.Add(item.Key,new Switch(item.Value.name, item.Value.value));
            }
            return sw;
        }
    }
}
