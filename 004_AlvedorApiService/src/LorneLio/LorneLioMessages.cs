// SOAP-Nachrichten des SMS-Dienstes (Form wie von svcutil aus der WSDL erzeugt), zu ILorneLioClient und den *Body-Klassen daneben.
namespace LorneLio {
    /// <summary>
    /// IsWrapped=false places the body member directly in the SOAP body, without an extra wrapper
    /// element named after the message class.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    internal class SendTextSMSRequest {
        /// <summary>
        /// This member is serialized as an element with exactly this name and namespace. The
        /// response and quota messages below follow the same pattern with their own element names.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SendTextSMS", Namespace="http://tempuri.org/", Order=0)]
        public SendTextSMSRequestBody Body;
        public SendTextSMSRequest() { }
        /// <summary>
        /// Lets a caller wrap a prepared body in one step before passing it to SendTextSMSAsync.
        /// </summary>
        public SendTextSMSRequest(SendTextSMSRequestBody Body) { this.Body = Body; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    internal class SendTextSMSResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SendTextSMSResponse", Namespace="http://tempuri.org/", Order=0)]
        public SendTextSMSResponseBody Body;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    internal class getKontingentRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="getKontingent", Namespace="http://tempuri.org/", Order=0)]
        public getKontingentRequestBody Body;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    internal class getKontingentResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="getKontingentResponse", Namespace="http://tempuri.org/", Order=0)]
        public getKontingentResponseBody Body;
    }
}
