/*
 * A named boolean flag serialized by DataContractSerializer through its public _name and _value
 * fields; value is virtual so NotSwitch can report an inverted reading.
 */
using System.Runtime.Serialization;

namespace MelneTia
{
    [DataContractAttribute]
    public class Switch
    {
        [DataMemberAttribute]
        public string _name;
        [DataMemberAttribute]
        public bool _value;

        public string name {
            get { return _name; }
        }

        public virtual bool value { get { return  _value; } set { _value =value;} }

        public Switch(string name, bool value)
        {
            this._name = name;
            this.value = value;
        }
    }
}
