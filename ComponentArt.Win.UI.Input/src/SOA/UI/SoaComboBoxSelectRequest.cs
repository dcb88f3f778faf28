using System;
using System.Collections.ObjectModel;

namespace ComponentArt.SOA.UI
{
    /// <summary>
    /// select query
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name = "SoaComboBoxSelectRequest", Namespace = "http://schemas.datacontract.org/2004/07/ComponentArt.SOA.UI")]
    public class SoaComboBoxSelectRequest : SoaComboBoxRequest
    {
        
        private System.Collections.ObjectModel.ObservableCollection<SoaComboBoxColumn> ColumnsField;
        
        private int CountField;
        
        private System.Collections.ObjectModel.ObservableCollection<SoaComboBoxDataCondition> FiltersField;
        
        private int OffsetField;

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.ObservableCollection<SoaComboBoxColumn> Columns
        {
            get
            {
                return this.ColumnsField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ColumnsField, value) != true))
                {
                    this.ColumnsField = value;
                    this.RaisePropertyChanged("Columns");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Count
        {
            get
            {
                return this.CountField;
            }
            set
            {
                if ((this.CountField.Equals(value) != true))
                {
                    this.CountField = value;
                    this.RaisePropertyChanged("Count");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.ObservableCollection<SoaComboBoxDataCondition> Filters
        {
            get
            {
                return this.FiltersField;
            }
            set
            {
                if ((object.ReferenceEquals(this.FiltersField, value) != true))
                {
                    this.FiltersField = value;
                    this.RaisePropertyChanged("Filters");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Offset
        {
            get
            {
                return this.OffsetField;
            }
            set
            {
                if ((this.OffsetField.Equals(value) != true))
                {
                    this.OffsetField = value;
                    this.RaisePropertyChanged("Offset");
                }
            }
        }
    }
}
