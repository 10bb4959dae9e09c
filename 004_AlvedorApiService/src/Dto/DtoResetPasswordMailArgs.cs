/*
 * Holds the login short name, the recipient and the link that a password-reset mail needs.
 */
namespace Alvedor.Api.Service.Dto
{
    public class DtoResetPasswordMailArgs
    {
        public string Anmeldekuerzel { get; set; }

        public string Recipient { get; set; }
        
        public string Link { get; set; }
    }
}
