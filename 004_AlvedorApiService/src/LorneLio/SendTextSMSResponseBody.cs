namespace LorneLio {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    internal class SendTextSMSResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool SendTextSMSResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string getID;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int countMsg;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public int getLimit;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string status;
        
        public SendTextSMSResponseBody() {
        }
        
        public SendTextSMSResponseBody(bool SendTextSMSResult, string getID, int countMsg, int getLimit, string status) {
            this.SendTextSMSResult = SendTextSMSResult;
            this.getID = getID;
            this.countMsg = countMsg;
            this.getLimit = getLimit;
            this.status = status;
        }
    }
}
