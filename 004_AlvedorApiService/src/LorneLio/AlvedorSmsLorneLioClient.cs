/*
 * WCF client for the SMS SOAP service. The constructor fixes the binding and service address, so
 * callers choose neither. Each operation hands its request message to the matching asynchronous
 * call on the channel, so sending a text and querying the quota both go through the
 * ILorneLioClient contract.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace LorneLio
{
    /// <summary>
    /// SOAP-Client des SMS-Dienstes (Form wie von svcutil erzeugt): SOAP 1.2 über HTTPS.
    /// </summary>
    internal class AlvedorSmsLorneLioClient : ClientBase<ILorneLioClient>, ILorneLioClient
    {
        public enum EndpointConfiguration
        {
            ServiceSoap12
        }

        private const string ServiceAddress = "https://sms.lornelio.example/service.asmx";

        public AlvedorSmsLorneLioClient(EndpointConfiguration endpointConfiguration)
            : base(GetBinding(), new EndpointAddress(ServiceAddress))
        {
        }

        public Task<SendTextSMSResponse> SendTextSMSAsync(SendTextSMSRequest request) => Channel.SendTextSMSAsync(request);

        public Task<getKontingentResponse> getKontingentAsync(getKontingentRequest request) => Channel.getKontingentAsync(request);

        /// <summary>
        /// AddressingVersion.None keeps WS-Addressing headers out of the SOAP 1.2 envelope. The
        /// int.MaxValue receive limit lifts the transport's default cap on response size.
        /// </summary>
        private static Binding GetBinding()
            => new CustomBinding(
                new TextMessageEncodingBindingElement(MessageVersion.CreateVersion(EnvelopeVersion.Soap12, AddressingVersion.None), System.Text.Encoding.UTF8),
                new HttpsTransportBindingElement { MaxReceivedMessageSize = int.MaxValue });
    }
}
