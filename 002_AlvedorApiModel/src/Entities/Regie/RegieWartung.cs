/*
 * Maintenance variant of the order entity. It keeps everything from RegieBase and adds plant type,
 * origin data, planned hours, subcontractor details, five user fields and its own appointment
 * collection. Its appointments are MontStrgTermineWartungsAuftragV2, whose WartungAuftragV2
 * property points back to this class.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Termindaten;
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Model.Entities.Regie
{
    public partial class RegieWartung : RegieBase
    {
        /// <summary>
        /// Termine starts empty, so appointments can be added to a new maintenance order right
        /// away.
        /// </summary>
        public RegieWartung()
        {
            Termine = new HashSet<MontStrgTermineWartungsAuftragV2>();
        }

        public Anlagenart Anlagenart { get; set; }
        /// <summary>
        /// Herkunft is nullable but Herkunftsart is not, so an unset Herkunftsart holds its enum's
        /// zero value.
        /// </summary>
        public Herkunft? Herkunft { get; set; }
        public HerkunftArt Herkunftsart { get; set; }
        public int? HerkunftId { get; set; }
        public string HerkunftInfos { get; set; }
        public decimal? PlanStunden { get; set; }
        public bool? DruckeVertragsPauschale { get; set; }
        public int? EbeneId { get; set; }
        public string Benutzerfeld1 { get; set; }
        public string Benutzerfeld2 { get; set; }
        public string Benutzerfeld3 { get; set; }
        public string Benutzerfeld4 { get; set; }
        public string Benutzerfeld5 { get; set; }
        public string InfoFuerMonteur { get; set; }
        public string Detailbeschreibung { get; set; }
        public string NachUnternehmerLeistungstext { get; set; }
        public bool? Nachunternehmer { get; set; }
        public int? Kondition { get; set; }
        public string Sammelrechnungsnummer { get; set; }
        public string Anlagennummer { get; set; }
        public string NachunternehmerAdrKuerzel { get; set; }
        public string NachUnternehmerKonditionstext { get; set; }
        public DateTime? IntervallAusfuehrungDatum { get; set; }
        /// <summary>
        /// This Termine is typed separately from Regie.Termine, so the two order kinds hold
        /// different appointment subclasses.
        /// </summary>
        public ICollection<MontStrgTermineWartungsAuftragV2> Termine { get; set; }
    }
}
