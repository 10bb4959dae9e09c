namespace LorneLio {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    internal class SendTextSMSRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string WebUser;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string Passwort;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string receiver;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string sender;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string msg;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string getID;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public int countMsg;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public int getLimit;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string status;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
        public string Zeitpunkt;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string BnwinUser;
        
        public SendTextSMSRequestBody() {
        }
        
        public SendTextSMSRequestBody(string WebUser, string Passwort, string receiver, string sender, string msg, string getID, int countMsg, int getLimit, string status, string Zeitpunkt, string BnwinUser) {
            this.WebUser = WebUser;
            this.Passwort = Passwort;
            this.receiver = receiver;
            this.sender = sender;
            this.msg = msg;
            this.getID = getID;
            this.countMsg = countMsg;
            this.getLimit = getLimit;
            this.status = status;
            this.Zeitpunkt = Zeitpunkt;
            this.BnwinUser = BnwinUser;
        }
    }
}
