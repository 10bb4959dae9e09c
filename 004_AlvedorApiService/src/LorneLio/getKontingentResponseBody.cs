namespace LorneLio {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    internal class getKontingentResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int getKontingentResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string Message;
        
        public getKontingentResponseBody() {
        }
        
        public getKontingentResponseBody(int getKontingentResult, string Message) {
            this.getKontingentResult = getKontingentResult;
            this.Message = Message;
        }
    }
}
