/*
 * Event argument types for combo box events: item actions, data requests by index, filtering,
 * paging, and SOA requests and responses. In the types that carry a Cancel field, it starts as
 * false and is public for handlers to set. The select and insert request types add only a
 * constructor to the base SOA request type, so the two kinds differ by type alone.
 */
using System;
using ComponentArt.SOA.UI;

namespace ComponentArt.Win.UI.Input {

    public class ComboBoxEventArgs : EventArgs
    {
        public ComboBoxItem ItemSource;
        public string Action;
        public ComboBoxEventArgs(ComboBoxItem mi, string act)
        {
            this.ItemSource = mi;
            this.Action = act;
        }
    }

    public class ComboBoxRequestDataEventArgs : EventArgs
    {
        public int RequestIndex;
        public ComboBoxRequestDataEventArgs(int requestIndex)
        {
            this.RequestIndex = requestIndex;
        }
    }

    public class ComboBoxCancelEventArgs : EventArgs
    {
        public ComboBoxItem ItemSource;
        public bool Cancel;
        public ComboBoxCancelEventArgs(ComboBoxItem mi)
        {
            this.ItemSource = mi;
        }
    }

    public class ComboBoxFilterCancelEventArgs : EventArgs
    {
        public bool Cancel;
        /// <summary>
        /// Filter holds the filter text given at construction; it is a public field, so a handler
        /// can change it.
        /// </summary>
        public string Filter;
        public ComboBoxFilterCancelEventArgs(string filter)
        {
            this.Filter = filter;
        }
    }

    public class ComboBoxPagingCancelEventArgs : EventArgs
    {
        public bool Cancel;
        public string Filter;
        /// <summary>
        /// Direction records which way the page move goes, kept alongside the current filter text.
        /// </summary>
        public ComboBoxPagingDirection Direction;
        public ComboBoxPagingCancelEventArgs(string filter, ComboBoxPagingDirection direction)
        {
            this.Filter = filter;
            this.Direction = direction;
        }
    }


    public class ComboBoxSoaRequestCancelEventArgs : EventArgs
    {
        public bool Cancel;
        public SoaComboBoxRequest Request;
        public ComboBoxSoaRequestCancelEventArgs(SoaComboBoxRequest oRequest)
        {
            this.Request = oRequest;
        }
    }

    public class ComboBoxSoaSelectRequestCancelEventArgs : ComboBoxSoaRequestCancelEventArgs
    {
        /// <summary>
        /// The base constructor already stores the request, so assigning Request again here leaves
        /// it unchanged.
        /// </summary>
        public ComboBoxSoaSelectRequestCancelEventArgs(SoaComboBoxRequest oRequest)
            : base(oRequest)
        {
            this.Request = oRequest;
        }
    }

    public class ComboBoxSoaInsertRequestCancelEventArgs : ComboBoxSoaRequestCancelEventArgs
    {
        public ComboBoxSoaInsertRequestCancelEventArgs(SoaComboBoxRequest oRequest)
            : base(oRequest)
        {
            this.Request = oRequest;
        }
    }

    public class ComboBoxSoaResponseCancelEventArgs : EventArgs
    {
        public bool Cancel;
        public SoaComboBoxResponse Response;
        public ComboBoxSoaResponseCancelEventArgs(SoaComboBoxResponse oResponse)
        {
            this.Response = oResponse;
        }
    }

}
