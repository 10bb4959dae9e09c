using System.ServiceModel;
using System.Threading.Tasks;

namespace LorneLio
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="LorneLio.ServiceSoap")]
    internal interface ILorneLioClient {
        
        // CODEGEN: Generating message contract since the operation SendTextSMS is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SendTextSMS", ReplyAction="*")]
        System.Threading.Tasks.Task<SendTextSMSResponse> SendTextSMSAsync(SendTextSMSRequest request);
        
        // CODEGEN: Generating message contract since the operation getKontingent is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/getKontingent", ReplyAction="*")]
        System.Threading.Tasks.Task<getKontingentResponse> getKontingentAsync(getKontingentRequest request);
    }
}
