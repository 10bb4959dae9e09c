namespace Alvedor.Api.Model.Entities.Termindaten
{
    public partial class MontStrgTerminKrank : MontStrgTermine
    {
    }
}
