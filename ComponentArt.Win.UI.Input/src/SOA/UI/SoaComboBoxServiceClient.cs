namespace ComponentArt.SOA.UI {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class SoaComboBoxServiceClient : System.ServiceModel.ClientBase<ISoaComboBoxService>, ISoaComboBoxService {
        
        private System.ServiceModel.ClientBase<ISoaComboBoxService>.BeginOperationDelegate onBeginInsertDelegate;
        
        private System.ServiceModel.ClientBase<ISoaComboBoxService>.EndOperationDelegate onEndInsertDelegate;
        
        private System.Threading.SendOrPostCallback onInsertCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ISoaComboBoxService>.BeginOperationDelegate onBeginSelectDelegate;
        
        private System.ServiceModel.ClientBase<ISoaComboBoxService>.EndOperationDelegate onEndSelectDelegate;
        
        private System.Threading.SendOrPostCallback onSelectCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ISoaComboBoxService>.BeginOperationDelegate onBeginOpenDelegate;
        
        private System.ServiceModel.ClientBase<ISoaComboBoxService>.EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ISoaComboBoxService>.BeginOperationDelegate onBeginCloseDelegate;
        
        private System.ServiceModel.ClientBase<ISoaComboBoxService>.EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        public SoaComboBoxServiceClient() {
        }
        
        public SoaComboBoxServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SoaComboBoxServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SoaComboBoxServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SoaComboBoxServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public event System.EventHandler<InsertCompletedEventArgs> InsertCompleted;

        public event System.EventHandler<SelectCompletedEventArgs> SelectCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ISoaComboBoxService.BeginInsert(SoaComboBoxInsertRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginInsert(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SoaComboBoxInsertResponse ISoaComboBoxService.EndInsert(System.IAsyncResult result) {
            return base.Channel.EndInsert(result);
        }
        
        private System.IAsyncResult OnBeginInsert(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SoaComboBoxInsertRequest inValue = ((SoaComboBoxInsertRequest)(inValues[0]));
            return ((ISoaComboBoxService)(this)).BeginInsert(inValue, callback, asyncState);
        }
        
        private object[] OnEndInsert(System.IAsyncResult result) {
            SoaComboBoxInsertResponse retVal = ((ISoaComboBoxService)(this)).EndInsert(result);
            return new object[] {
                    retVal};
        }
        
        private void OnInsertCompleted(object state) {
            if ((this.InsertCompleted != null)) {
                ComponentArt.SOA.UI.SoaComboBoxServiceClient.InvokeAsyncCompletedEventArgs e = ((ComponentArt.SOA.UI.SoaComboBoxServiceClient.InvokeAsyncCompletedEventArgs)(state));
                this.InsertCompleted(this, new InsertCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void InsertAsync(SoaComboBoxInsertRequest request) {
            this.InsertAsync(request, null);
        }
        
        public void InsertAsync(SoaComboBoxInsertRequest request, object userState) {
            if ((this.onBeginInsertDelegate == null)) {
                this.onBeginInsertDelegate = new System.ServiceModel.ClientBase<ISoaComboBoxService>.BeginOperationDelegate(this.OnBeginInsert);
            }
            if ((this.onEndInsertDelegate == null)) {
                this.onEndInsertDelegate = new System.ServiceModel.ClientBase<ISoaComboBoxService>.EndOperationDelegate(this.OnEndInsert);
            }
            if ((this.onInsertCompletedDelegate == null)) {
                this.onInsertCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnInsertCompleted);
            }
            base.InvokeAsync(this.onBeginInsertDelegate, new object[] {
                        request}, this.onEndInsertDelegate, this.onInsertCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ISoaComboBoxService.BeginSelect(SoaComboBoxSelectRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSelect(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SoaComboBoxSelectResponse ISoaComboBoxService.EndSelect(System.IAsyncResult result) {
            return base.Channel.EndSelect(result);
        }
        
        private System.IAsyncResult OnBeginSelect(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SoaComboBoxSelectRequest inValue = ((SoaComboBoxSelectRequest)(inValues[0]));
            return ((ISoaComboBoxService)(this)).BeginSelect(inValue, callback, asyncState);
        }
        
        private object[] OnEndSelect(System.IAsyncResult result) {
            SoaComboBoxSelectResponse retVal = ((ISoaComboBoxService)(this)).EndSelect(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSelectCompleted(object state) {
            if ((this.SelectCompleted != null)) {
                ComponentArt.SOA.UI.SoaComboBoxServiceClient.InvokeAsyncCompletedEventArgs e = ((ComponentArt.SOA.UI.SoaComboBoxServiceClient.InvokeAsyncCompletedEventArgs)(state));
                this.SelectCompleted(this, new SelectCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SelectAsync(SoaComboBoxSelectRequest request) {
            this.SelectAsync(request, null);
        }
        
        public void SelectAsync(SoaComboBoxSelectRequest request, object userState) {
            if ((this.onBeginSelectDelegate == null)) {
                this.onBeginSelectDelegate = new System.ServiceModel.ClientBase<ISoaComboBoxService>.BeginOperationDelegate(this.OnBeginSelect);
            }
            if ((this.onEndSelectDelegate == null)) {
                this.onEndSelectDelegate = new System.ServiceModel.ClientBase<ISoaComboBoxService>.EndOperationDelegate(this.OnEndSelect);
            }
            if ((this.onSelectCompletedDelegate == null)) {
                this.onSelectCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSelectCompleted);
            }
            base.InvokeAsync(this.onBeginSelectDelegate, new object[] {
                        request}, this.onEndSelectDelegate, this.onSelectCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(callback, asyncState);
        }
        
        private object[] OnEndOpen(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndOpen(result);
            return null;
        }
        
        private void OnOpenCompleted(object state) {
            if ((this.OpenCompleted != null)) {
                ComponentArt.SOA.UI.SoaComboBoxServiceClient.InvokeAsyncCompletedEventArgs e = ((ComponentArt.SOA.UI.SoaComboBoxServiceClient.InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new System.ServiceModel.ClientBase<ISoaComboBoxService>.BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new System.ServiceModel.ClientBase<ISoaComboBoxService>.EndOperationDelegate(this.OnEndOpen);
            }
            if ((this.onOpenCompletedDelegate == null)) {
                this.onOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenCompleted);
            }
            base.InvokeAsync(this.onBeginOpenDelegate, null, this.onEndOpenDelegate, this.onOpenCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginClose(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginClose(callback, asyncState);
        }
        
        private object[] OnEndClose(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndClose(result);
            return null;
        }
        
        private void OnCloseCompleted(object state) {
            if ((this.CloseCompleted != null)) {
                ComponentArt.SOA.UI.SoaComboBoxServiceClient.InvokeAsyncCompletedEventArgs e = ((ComponentArt.SOA.UI.SoaComboBoxServiceClient.InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CloseAsync() {
            this.CloseAsync(null);
        }
        
        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new System.ServiceModel.ClientBase<ISoaComboBoxService>.BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new System.ServiceModel.ClientBase<ISoaComboBoxService>.EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }
    }
}
