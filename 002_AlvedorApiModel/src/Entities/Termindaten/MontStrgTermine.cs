/*
 * Appointment entity and base class of the typed appointment kinds for projects, orders and
 * maintenance. Besides plain data, it encodes user-defined types and statuses. TypId and StatusId
 * are signed numbers: a negative value means a user-defined entry whose positive id goes into BTyp
 * or BStatus, and a non-negative value maps straight to the TerminTyp or TerminStatus enum.
 * TerminVon and TerminBis drop seconds and milliseconds when set.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Wartungswesen;


namespace Alvedor.Api.Model.Entities.Termindaten
{
    public partial class MontStrgTermine
    {
        /// <summary>
        /// Both collections start empty, as does Montageauftrag further down, so related items can
        /// be added to a new appointment without a null check.
        /// </summary>
        public  MontStrgTermine()
        {
            MontStrgPers = new HashSet<MontStrgPers>();
            Aktivitaeten = new HashSet<WflowAktivitaeten>();
        }

        /// <summary>
        /// Backing fields for TerminVon and TerminBis, whose setters need logic.
        /// </summary>
        private DateTime? _terminVon;
        private DateTime? _terminBis;

        public TerminTyp Typ { get; set; } = TerminTyp.NichtDefiniert;
        public int TypId
        {
            get
            {
                // BTyp must hold a value here. If it is null, the product is null and the cast to
                // int throws InvalidOperationException.
                if(Typ == TerminTyp.Benutzereigen)
                {
                    return (int)(BTyp * -1);
                }
                return (int)Typ;
            }
            set 
            {
                // Example: setting TypId = -7 stores BTyp 7 and Typ Benutzereigen, and reading
                // TypId back gives 7 * -1 = -7. Setting TypId = 3 stores BTyp 0 and casts 3 to
                // TerminTyp without checking that it is defined. Zero also takes the else branch.
                if(value < 0)
                {
                    BTyp = value * -1;
                    Typ = TerminTyp.Benutzereigen;
                }
                else
                {
                    BTyp = 0;
                    Typ = (TerminTyp)value;
                }                
            }
        }
        public int? BTyp { get; set; }
        public MontStrgEinstellungen BenutzerTyp { get; set; }

        /// <summary>
        /// Status starts at NichtDefiniert, but it is nullable and can be set to null.
        /// </summary>
        public TerminStatus? Status { get; set; } = TerminStatus.NichtDefiniert;
        public int StatusId
        {
            get
            {
                // A null Status reads as 1 instead of failing.
                if (Status == null) return 1;
                if (Status == TerminStatus.Benutzerdefiniert)
                {
                    // As with TypId, this cast throws when BStatus is null.
                    return (int)(BStatus * -1);
                }
                return (int)Status;
            }
            set
            {
                
                // Same scheme as TypId: StatusId = -4 stores BStatus 4 with Status
                // Benutzerdefiniert, and a non-negative id resets BStatus to 0.
                if (value < 0)
                {
                    BStatus = value * -1;
                    Status = TerminStatus.Benutzerdefiniert;
                }
                else
                {
                    BStatus = 0;
                    Status = (TerminStatus)value;
                }
            }
        }
        public int? BStatus { get; set; }
        public MontStrgEinstellungen BenutzerStatus { get; set; }
        public string AdresseKuerzel { get; set; }
        public AdrAdressen Adresse { get; set; }
        public string Kurzbezeichnung { get; set; }
        public int TerminId { get; set; }
        public string Art { get;  set; }
        public string TypNr { get; set; }
        public TerminArt? TerminArt { get; set; }
        public bool WV { get; set; } 
        public string Beschreibung { get; set; }
        public short? WartMK { get; set; }
        public string WartTerminNr { get; set; }
        public DateTime? TerminVon
        {
            get
            {
                return _terminVon;
            }
            set
            {
                _terminVon = value;
                if (_terminVon != null)
                {
                    // Example: 14:30:45.250 is stored as 14:30:00 with the same Kind. A value
                    // whose seconds and milliseconds are both zero is kept as given.
                    if (_terminVon.Value.Second > 0 || _terminVon.Value.Millisecond > 0)
                    {
                        _terminVon = new DateTime(_terminVon.Value.Year, _terminVon.Value.Month, _terminVon.Value.Day, _terminVon.Value.Hour, _terminVon.Value.Minute, 0, _terminVon.Value.Kind);
                    }
                }

            }
        }
        public DateTime? TerminBis
        {
            get
            {
                return _terminBis;
            }
            set
            {
                _terminBis = value;
                if (_terminBis != null)
                {
                    // Same truncation as TerminVon, applied independently. Truncation never rounds
                    // up, so an end that was not before the start stays that way.
                    if (_terminBis.Value.Second > 0 || _terminBis.Value.Millisecond > 0)
                    {
                        _terminBis = new DateTime(_terminBis.Value.Year, _terminBis.Value.Month, _terminBis.Value.Day, _terminBis.Value.Hour, _terminBis.Value.Minute, 0, _terminBis.Value.Kind);
                    }
                }
            }
        }

        public DateTime? WVDatum { get; set; }
        public bool Private { get; set; }
        public bool InternExtern { get; set; }
        public int? TerminSerieId { get; set; }
        public string CreateUser { get; set; }
        public DateTime? CreateDate { get; set; }
        public string EditUser { get; set; }
        public DateTime? EditDate { get; set; }
        public int? RAZ { get; set; }
        public int? PictureIndex { get; set; }
        public ICollection<WflowAktivitaeten> Aktivitaeten { get; set; }
        public int? IdSerie { get; set; }
        public bool? AusSerieEntfernt { get; set; }
        public string SyncItemId { get; set; }
        public DateTime? SyncDate { get; set; }
        public bool? KundenTerminErinnerungAktiv { get; set; }
        public short? KundenTerminErinnerungArt { get; set; }
        public string KundenTerminErinnerungEmpfaenger { get; set; }
        public DateTime? KundenTerminErinnerungDatum { get; set; }
        public string KundenTerminErinnerungErfolgreichVersendet { get; set; }
        public short? Weiterverarbeitet { get; set; }
        public short? FarbkennzeichnungIconIndex { get; set; }
        public string FarbkennzeichnungBeschreibung { get; set; }
        public short? FolgeTermin { get; set; }
        public ICollection<MontStrgPers> MontStrgPers { get; set; }
        public Guid? PublishGuid { get; set; }
        public Anlagenart? Anlagenart { get; set; }
        public HerkunftArt? Herkunftsart { get; set; }
        public int? HerkunftId { get; set; }
        /// <summary>
        /// Initialized inline, so it is empty on every new instance even though the constructor
        /// does not touch it.
        /// </summary>
        public ICollection<MontJourn> Montageauftrag { get; set; } = new HashSet<MontJourn>();

        /// <summary>
        /// Fixed single-letter codes, exposed as get-only static properties.
        /// </summary>
        public static class MontStrgTermineArt
        {
            public static string NichtDefiniert { get; } = "F";
            public static string WorkFlow { get; } = "W";
        }

        public static class MontStrgTermineStatus
        {
            /// <summary>
            /// Shortcut to TerminStatus.Offen.
            /// </summary>
            public static TerminStatus Offen { get; } = TerminStatus.Offen;
        }


    }
}
