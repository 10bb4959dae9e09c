/*
 * A purchase order keyed by BestellNr. It holds the ordering, commission and delivery addresses as
 * an address number string plus its AdrAdressen object; for commission and delivery there are also
 * separate name, street, postcode and town fields. The constructor starts Aktivitaeten and
 * Positionen as empty HashSets, and BestellPos lines point back through BestellNr. Three
 * subclasses add only a reference to a Projekt, Regie or RegieWartung, so one order shape serves
 * each of these parents.
 */
using Alvedor.Api.Model.Values.Bestelldaten;
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Bestelldaten
{
    public partial class Bestellung
    {
        public Bestellung()
        {
            Aktivitaeten = new HashSet<Aktivitaetenmanagement.WflowAktivitaetenBestellung>();
            Positionen = new HashSet<BestellPos>();
        }

        public string BestellNr { get; set; }
        public string BestellAdr { get; set; }
        public Adressen.AdrAdressen BestellAdresse { get; set; }
        public string AnsprPartner { get; set; }
        public string LieferArt { get; set; }
        public DateTime? LieferTermin { get; set; }
        public DateTime? LieferTerminBestaetigt { get; set; }
        public string SachBearb { get; set; }
        /// <summary>
        /// This is a nullable enum, so an order can have no progress value. BestellArt is
        /// non-nullable and takes the enum default when unset.
        /// </summary>
        public BestellFortschritt? BestellFortschritt { get; set; }
        public DateTime? BestellungGedruckt { get; set; }
        public string KomAdr { get; set; }
        public Adressen.AdrAdressen KommissionsAdresse { get; set; }
        public string KomName { get; set; }
        public string KomZusatz { get; set; }
        public string KomStr { get; set; }
        public string KomPlz { get; set; }
        public string KomOrt { get; set; }
        public string LieferAdr { get; set; }
        public Adressen.AdrAdressen LieferAdresse { get; set; }
        public string LieferName { get; set; }
        public string LieferStr { get; set; }
        public string LieferPlz { get; set; }
        public string LieferOrt { get; set; }
        public string LieferHinweis { get; set; }
        public string DelNotizen { get; set; }
        public string Bezeichnung { get; set; }
        public string VorgangsNr { get; set; }
        public BestellArt BestellArt { get; set; }
        public string LieferTerminInfo { get; set; }
        public string LieferZusatz { get; set; }
        public string UserCreate { get; set; }
        public string UserEdit { get; set; }
        public DateTime? DateCreate { get; set; }
        public DateTime? DateEdit { get; set; }
        public string Info1 { get; set; }
        public string Info2 { get; set; }
        public string Info3 { get; set; }
        public string Info2WFlow { get; set; }
        public short? KonditionsNr { get; set; }
        /// <summary>
        /// AbteilungsNr pairs with Abteilung, the same ErlGrp type that KbuBuchungen uses.
        /// </summary>
        public int? AbteilungsNr { get; set; }
        public Journal.ErlGrp Abteilung { get; set; }
        public string Kategorie { get; set; }
        public string AngebotsNrGH { get; set; }
        public string AuftragsBestNrGH { get; set; }
        public int? UebertragungsArt { get; set; }
        public string RetourenBezugNr { get; set; }
        public short? RetourenBezugKennung { get; set; }
        public string AbrufVereinbarungNr { get; set; }
        public int? BedarfsmeldungId { get; set; }
        public string VorgangAnsprPartner { get; set; }
        public ICollection<Aktivitaetenmanagement.WflowAktivitaetenBestellung> Aktivitaeten { get; set; }
        public ICollection<BestellPos> Positionen { get; set; }
    }

    public partial class BestellungProjekt : Bestellung
    {
        /// <summary>
        /// This adds the project reference; all other fields come from Bestellung.
        /// </summary>
        public Projekt.Projekt Projekt { get; set; }
    }

    public partial class BestellungRegie : Bestellung
    {
        /// <summary>
        /// This adds the Regie reference on top of the inherited order fields.
        /// </summary>
        public Regie.Regie Regie { get; set; }
    }

    public partial class BestellungWartungAuftragV2 : Bestellung
    {
        /// <summary>
        /// This adds a RegieWartung reference on top of the inherited order fields.
        /// </summary>
        public Regie.RegieWartung WartungAuftragV2 { get; set; }
    }

}
