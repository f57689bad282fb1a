// Stand-in for the InControl input add-on: a pad and its controls.
using System.Collections.Generic;

namespace InControl
{
    public class InputDevice
    {
        private readonly List<InputControl> controls = new List<InputControl>();

        public InputDevice(string name)
        {
            Name = name;
            IsKnown = true;
            IsSupportedOnThisPlatform = true;
        }

        public string Name { get; private set; }

        public bool IsKnown { get; set; }

        public bool IsSupportedOnThisPlatform { get; set; }

        public IList<InputControl> Controls
        {
            get { return controls.AsReadOnly(); }
        }

        public InputControl AddControl(InputControlType target, string handle)
        {
            InputControl control = new InputControl(this, target, handle);
            controls.Add(control);
            return control;
        }

        /// <summary>
        /// Null when the pad has no such control.
        /// </summary>
        public InputControl GetControl(InputControlType target)
        {
            return controls.Find(c => c.Target == target);
        }
    }
}
