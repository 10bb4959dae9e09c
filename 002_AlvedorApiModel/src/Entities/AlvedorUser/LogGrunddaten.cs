/*
 * Stores one setting as a pair of strings: the field name and its content.
 */
#nullable disable

namespace Alvedor.Api.Model.Entities.AlvedorUser
{
    public class LogGrunddaten
    {
        public string GrdFeld { get; set; }
        public string GrdInhalt { get; set; }
    }
}
