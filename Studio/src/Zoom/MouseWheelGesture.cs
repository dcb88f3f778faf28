/*
 * Extends the WPF mouse gesture so that an input binding can fire on wheel movement in one
 * direction or in either, combined with modifier keys. Both constructors register
 * MouseAction.WheelClick with the base class, and Matches then filters by the sign of the wheel
 * delta.
 */
using System.Windows;
using System.Windows.Input;

namespace Daltemex.Studio.Zoom
{
    public class MouseWheelGesture : MouseGesture
    {
        public enum MouseWheelActions
        {
            AllMovement,
            WheelUp,
            WheelDown,
        }

        private MouseWheelActions mouseWheelAction;
        
        public MouseWheelGesture() 
            : base(MouseAction.WheelClick)
        {
            // The default accepts any wheel movement and leaves the modifiers at the base default.
            mouseWheelAction = MouseWheelActions.AllMovement;
        }

        public MouseWheelGesture(MouseWheelActions action, ModifierKeys keys) 
            : base(MouseAction.WheelClick)
        {
            this.mouseWheelAction = action;
            this.Modifiers = keys;
        }

        public MouseWheelActions MouseWheelAction 
        {
            get
            {
                return mouseWheelAction;
            }
            set
            {
                mouseWheelAction = value;
            }
        }

        /// <summary>
        /// The base check on action and modifiers must pass first, and the input must be a wheel
        /// event. A delta of -120 matches WheelDown but not WheelUp, and a zero delta matches only
        /// AllMovement.
        /// </summary>
        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            if (base.Matches(targetElement, inputEventArgs))
            {
                MouseWheelEventArgs me = inputEventArgs as MouseWheelEventArgs;
                if (me != null)
                {
                    if (mouseWheelAction == MouseWheelActions.AllMovement || 
                        (mouseWheelAction == MouseWheelActions.WheelDown && me.Delta < 0) || 
                        (mouseWheelAction == MouseWheelActions.WheelUp && me.Delta > 0))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
