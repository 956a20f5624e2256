/*
 * Wraps another Switch and reports the inverse of its current value; assigning value through this
 * wrapper changes nothing.
 */
namespace MelneTia
{
    class NotSwitch:Switch
    {
        Switch switch_;
        public NotSwitch(Switch sw) : base(sw.name, sw.value)
        {
            this.switch_ = sw;
        }

        public override bool value
        {
            get
            {
                return !switch_.value;
            }
            set
            {
            }
        }
    }
}
