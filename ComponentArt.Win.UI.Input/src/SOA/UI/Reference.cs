namespace ComponentArt.SOA.UI {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Runtime.Serialization.DataContractAttribute(Name="SoaComboBoxDataConditionOperand", Namespace="http://schemas.datacontract.org/2004/07/ComponentArt.SOA.UI")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    public enum SoaComboBoxDataConditionOperand : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Equals = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LessThan = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LessThanOrEqual = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GreaterThan = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GreaterThanOrEqual = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Contains = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        StartsWith = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotEqualTo = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        In = 8,
    }
    
    [System.ServiceModel.ServiceContractAttribute(Namespace="ComponentArt.SOA.UI", ConfigurationName="ServiceReference2.ISoaComboBoxService")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public interface ISoaComboBoxService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="ComponentArt.SOA.UI/ISoaComboBoxService/Insert", ReplyAction="ComponentArt.SOA.UI/ISoaComboBoxService/InsertResponse")]
        System.IAsyncResult BeginInsert(SoaComboBoxInsertRequest request, System.AsyncCallback callback, object asyncState);
        
        SoaComboBoxInsertResponse EndInsert(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="ComponentArt.SOA.UI/ISoaComboBoxService/Select", ReplyAction="ComponentArt.SOA.UI/ISoaComboBoxService/SelectResponse")]
        System.IAsyncResult BeginSelect(SoaComboBoxSelectRequest request, System.AsyncCallback callback, object asyncState);
        
        SoaComboBoxSelectResponse EndSelect(System.IAsyncResult result);
    }
}
