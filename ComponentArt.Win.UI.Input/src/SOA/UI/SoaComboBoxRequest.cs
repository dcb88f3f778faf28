using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ComponentArt.SOA.UI
{
    /// <summary>
    /// query
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name = "SoaComboBoxRequest", Namespace = "http://schemas.datacontract.org/2004/07/ComponentArt.SOA.UI")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ObservableCollection<SoaComboBoxColumn>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SoaComboBoxInsertResponse))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SoaComboBoxResponse))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ObservableCollection<SoaComboBoxDataCondition>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SoaComboBoxDataCondition))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SoaComboBoxDataConditionOperand))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SoaComboBoxSelectResponse))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SoaComboBoxColumn))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SoaComboBoxSelectRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SoaComboBoxInsertRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ObservableCollection<object>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ObservableCollection<Dictionary<string, object>>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Dictionary<string, object>))]
    public class SoaComboBoxRequest : object, System.ComponentModel.INotifyPropertyChanged
    {

        private object TagField;

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public object Tag
        {
            get
            {
                return this.TagField;
            }
            set
            {
                if ((object.ReferenceEquals(this.TagField, value) != true))
                {
                    this.TagField = value;
                    this.RaisePropertyChanged("Tag");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
