/*
 * Registers AutoMapper maps that turn appointment entities, holiday records and appointment
 * participants into appointment DTOs. MapTermin first registers an address map and then builds the
 * appointment map, which it returns so callers can add members for the concrete DTO type. Private
 * appointments are masked for a given user who is not a participant.
 */
using AutoMapper;
using System.Linq.Expressions;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Termin;
using System.Linq;

namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions
{
    internal static class TerminExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Text that replaces the subject and description of masked private appointments.
        /// </summary>
        private const string Privat = "Privat";
        /// <summary>
        /// Every mapped holiday gets this same id, -1.
        /// </summary>
        private const int TerminIdFeiertag = -1;

        /// <summary>
        /// Both identifiers are captured in the mapping expressions, so they are fixed when the
        /// configuration is built.
        /// </summary>
        public static IMappingExpression<MontStrgTermine, T> MapTermin<T>(this IMapperConfigurationExpression mapper, string anmeldekuerzel = null, string personalnummer = null, bool mitHauptkontakten = false)
            where T : DtoTermin
        {
            // The flag chooses which address DTO map is registered in the same configuration as
            // the appointment map that maps Adresse.
            if (mitHauptkontakten)
            {
                mapper.MapAdresse<DtoAdresseHauptkontakte>(mitHauptkontakten);
            }
            else
            {
                mapper.MapAdresse<DtoAdresse>(false);
            }

            // Masking example: a private appointment with anmeldekuerzel "AB" and one participant
            // whose PersNr is "XY" gets "Privat" as subject and description. If any participant
            // matches either identifier, or both identifiers are null or empty, the real texts are
            // kept. Serientermin is true only for an IdSerie above zero. AktivitaetenId takes the
            // first activity or the default when there is none. A missing Anlagenart becomes
            // Sonstige.
            return mapper.CreateMap<MontStrgTermine, T>()
                         .ForMember(t => t.Vorgangsnr, opt => opt.MapFrom(e => e.TypNr))
                         .ForMember(t => t.WartTerminNr, opt => opt.MapFrom(e => e.WartTerminNr))
                         .ForMember(t => t.Adresse, opt => opt.MapFrom(e => e.Adresse))
                         .ForMember(t => t.Betreff, opt => opt.MapFrom(e => e.Private && (!string.IsNullOrEmpty(anmeldekuerzel) || !string.IsNullOrEmpty(personalnummer)) ? !e.MontStrgPers.Any(m => m.PersNr == anmeldekuerzel || m.PersNr == personalnummer) ? Privat : e.Kurzbezeichnung : e.Kurzbezeichnung))
                         .ForMember(t => t.Beschreibung, opt => opt.MapFrom(e => e.Private && (!string.IsNullOrEmpty(anmeldekuerzel) || !string.IsNullOrEmpty(personalnummer)) ? !e.MontStrgPers.Any(m => m.PersNr == anmeldekuerzel || m.PersNr == personalnummer) ? Privat : e.Beschreibung : e.Beschreibung))
                         .ForMember(t => t.Privat, opt => opt.MapFrom(e => e.Private))
                         .ForMember(t => t.Serientermin, opt => opt.MapFrom(e => e.IdSerie != null && e.IdSerie > 0))
                         .ForMember(t => t.AktivitaetenId, opt => opt.MapFrom(t => t.Aktivitaeten.Select(a => a.AktivitaetenId).FirstOrDefault()))
                         .ForMember(t => t.Erinnerung, opt => opt.MapFrom(t => t.WV))
                         .ForMember(t => t.ErinnerungAm, opt => opt.MapFrom(t => t.WVDatum))
                         .ForMember(t => t.Anlagenart, opt => opt.MapFrom(t => t.Anlagenart.GetValueOrDefault(Anlagenart.Sonstige)));

        }

        #endregion
        
        /// <summary>
        /// Holidays become DtoTermin entries with type Feiertag and the default status.
        /// </summary>
        public static void MapFeiertageTermin(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<FeierTage, DtoTermin>()
                .ForMember(t => t.TerminId, opt => opt.MapFrom(e => TerminIdFeiertag))
                .ForMember(t => t.Betreff, opt => opt.MapFrom(e => e.Bezeichnung))
                .ForMember(t => t.TerminVon, opt => opt.MapFrom(e => e.VonUhrzeit))
                .ForMember(t => t.TerminBis, opt => opt.MapFrom(e => e.BisUhrzeit))
                .ForMember(t => t.TypId, opt => opt.MapFrom(e => TerminTyp.Feiertag))
                .ForMember(t => t.StatusId, opt => opt.MapFrom(e => TerminStatus.Default));
        }

        public static void MapTerminTeilnehmer(this IMapperConfigurationExpression mapper)
        {
            // A participant without TerminId maps to 0.
            mapper.CreateMap<MontStrgPers, DtoTerminTeilnehmer>()
                .ForMember(d => d.TerminId, opt => opt.MapFrom(e => e.TerminId.GetValueOrDefault()));
        }
    }
}
