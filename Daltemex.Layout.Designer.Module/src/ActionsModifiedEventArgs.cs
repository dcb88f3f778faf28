/*
 * Event arguments that carry one PresentationEvent, which is set once in the constructor and is
 * read-only to handlers through a private setter.
 */
namespace Daltemex.Presentation.Design
{
    using System;

    public class ActionsModifiedEventArgs : EventArgs
    {
        #region Public Properties

        public PresentationEvent Event { get; private set; }

        #endregion // Public Properties

        #region Construction

        public ActionsModifiedEventArgs(PresentationEvent presEvent)
        {
            this.Event = presEvent;
        }

        #endregion // Construction
    }
}
