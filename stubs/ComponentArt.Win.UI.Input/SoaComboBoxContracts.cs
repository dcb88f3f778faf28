// Stand-in for the data contracts and completion arguments of the ComponentArt combo box service client
// (ComponentArt.SOA.UI) that part 003's generated client (Reference.cs, SoaComboBoxServiceClient.cs,
// SoaComboBoxRequest.cs) names but does not hold; compiled into 003's assembly.
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace ComponentArt.SOA.UI
{
    [DataContract(Name = "SoaComboBoxInsertRequest", Namespace = "http://schemas.datacontract.org/2004/07/ComponentArt.SOA.UI")]
    public class SoaComboBoxInsertRequest : SoaComboBoxRequest
    {
    }

    /// <summary>
    /// This stub declares no data members, so serializing a response writes and reads none of its
    /// content, and the select and insert responses derived from it carry nothing either, unlike
    /// the library's contracts, which hold the response data.
    /// </summary>
    [DataContract(Name = "SoaComboBoxResponse", Namespace = "http://schemas.datacontract.org/2004/07/ComponentArt.SOA.UI")]
    [KnownType(typeof(SoaComboBoxSelectResponse))]
    [KnownType(typeof(SoaComboBoxInsertResponse))]
    public class SoaComboBoxResponse
    {
    }

    [DataContract(Name = "SoaComboBoxSelectResponse", Namespace = "http://schemas.datacontract.org/2004/07/ComponentArt.SOA.UI")]
    public class SoaComboBoxSelectResponse : SoaComboBoxResponse
    {
    }

    [DataContract(Name = "SoaComboBoxInsertResponse", Namespace = "http://schemas.datacontract.org/2004/07/ComponentArt.SOA.UI")]
    public class SoaComboBoxInsertResponse : SoaComboBoxResponse
    {
    }

    [DataContract(Name = "SoaComboBoxColumn", Namespace = "http://schemas.datacontract.org/2004/07/ComponentArt.SOA.UI")]
    public class SoaComboBoxColumn
    {
    }

    /// <summary>The service side of a filter condition, with the operand of Reference.cs.</summary>
    [DataContract(Name = "SoaComboBoxDataCondition", Namespace = "http://schemas.datacontract.org/2004/07/ComponentArt.SOA.UI")]
    public class SoaComboBoxDataCondition
    {
        [DataMember]
        public string DataFieldName { get; set; }

        [DataMember]
        public object DataFieldValue { get; set; }

        [DataMember]
        public SoaComboBoxDataConditionOperand Operand { get; set; }
    }

    public class SelectCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public SelectCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public SoaComboBoxSelectResponse Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (SoaComboBoxSelectResponse)results[0];
            }
        }
    }

    public class InsertCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public InsertCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public SoaComboBoxInsertResponse Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (SoaComboBoxInsertResponse)results[0];
            }
        }
    }
}
