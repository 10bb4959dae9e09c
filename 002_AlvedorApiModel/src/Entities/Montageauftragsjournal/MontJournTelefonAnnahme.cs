/*
 * Holds one numbered field value for a MontJourn record, keyed by MontJournId with a reference to
 * that record. It also stores optional values for who created and last edited the row and when.
 */
using System;

#nullable disable

namespace Alvedor.Api.Model.Entities.Montageauftragsjournal
{
    public class MontJournTelefonAnnahme
    {
        public int Id { get; set; }
        public int MontJournId { get; set; }
        public MontJourn MontJourn { get; set; }
        public int FeldNummer { get; set; }
        public string FeldInhalt { get; set; }
        public string CreateUser { get; set; }
        public DateTime? CreateDate { get; set; }
        public string EditUser { get; set; }
        public DateTime? EditDate { get; set; }
    }
}
