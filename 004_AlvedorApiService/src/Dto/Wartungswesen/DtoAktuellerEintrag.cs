/*
 * Models current entries of several kinds. Every entry shares user, date and subject. Each
 * subclass adds its own id and fixes Art to a single AktuellerEintragArt value. This lets a
 * consumer tell the kinds apart while handling them all as the base type, for example in one mixed
 * list.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Enums.Wartungswesen;

namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public abstract class DtoAktuellerEintrag
    {
        /// <summary>
        /// Abstract and get-only, so the kind is decided by the concrete class and no caller can
        /// set it or contradict it.
        /// </summary>
        public abstract AktuellerEintragArt Art { get; }

        public string User { get; set; }

        public System.DateTime? Datum { get; set; }

        public string Betreff { get; set; }
    }

    public class DtoAktuellerEintragAktivitaet : DtoAktuellerEintrag
    {
        public int AktivitaetenId { get; set; }

        /// <summary>
        /// Nullable, so an activity entry can carry no status at all.
        /// </summary>
        public AktivitaetStatus? Status { get; set; }

        public override AktuellerEintragArt Art => AktuellerEintragArt.Aktivitaet;
    }

    public class DtoAktuellerEintragAuftrag : DtoAktuellerEintrag
    {
        public string Auftragsnummer { get; set; }

        public override AktuellerEintragArt Art => AktuellerEintragArt.Auftrag;
    }

    public class DtoAktuellerEintragMessdaten : DtoAktuellerEintrag
    {
        public int MessdatensatzId { get; set; }

        public override AktuellerEintragArt Art => AktuellerEintragArt.Messdatensatz;
    }

    public class DtoAktuellerEintragLogbuch : DtoAktuellerEintrag
    {
        public int LogbuchId { get; set; }

        public override AktuellerEintragArt Art => AktuellerEintragArt.Logbuchsatz;
    }

    public class DtoAktuellerEintragTermin : DtoAktuellerEintrag
    {
        public int TerminId { get; set; }

        public override AktuellerEintragArt Art => AktuellerEintragArt.Termin;
    }
}
