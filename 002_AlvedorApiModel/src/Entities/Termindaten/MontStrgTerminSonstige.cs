namespace Alvedor.Api.Model.Entities.Termindaten
{
    public partial class MontStrgTerminSonstige : MontStrgTermine
    {
    }
}
