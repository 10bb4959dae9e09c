/*
 * Supplies the address-specific parts of a process search. The constructor builds a fixed table of
 * named filter expressions, each testing an address entity against a search string. A separate
 * method adds extra AutoMapper rules to a mapping expression that the caller supplies, which turn
 * an address into a search-result DTO.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using AutoMapper;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;

namespace Alvedor.Api.Service.Services.Vorgangssuche;

internal class VorgangSucheAdresseHelperService : IVorgangSucheAdresseHelperService
{
    #region Properties

    /// <summary>
    /// This helper serves only the address lookup type.
    /// </summary>
    public IEnumerable<LookupType> Type { get; } = new[] { LookupType.Adresse };

    public Dictionary<string, Expression<Func<AdrAdressen, string, bool>>> FilterTypes { get; }    

    #endregion Properties

    #region ConfigFetchJob

    /// <summary>
    /// Postal code and place always come from the related place entity. The reference number and
    /// reference kind are set only for activity and archive targets; any other target leaves them
    /// unmapped here.
    /// </summary>
    public void CreateZusaetzlichesMapping(IMappingExpression<AdrAdressen, DtoVorgangSucheErgebnisAdresse> mappingExpression, Bezugsziel bezugsziel)
    {
        mappingExpression.ForMember(d => d.Plz, opt => opt.MapFrom(e => e.Ort.PLZ))
                         .ForMember(d => d.Ort, opt => opt.MapFrom(e => e.Ort.Ort));

        switch (bezugsziel)
        {
            case Bezugsziel.Aktivitaet:
                mappingExpression.ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.AdrNrGes))
                                 .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => Bezugsart.Aktivitaet));
                break;
            case Bezugsziel.Archiv:
                mappingExpression.ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.AdrNrGes))
                                 .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => Bezugsart.Adressen));
                break;
        }
    }

    #endregion ConfigFetchJob

    public VorgangSucheAdresseHelperService()
    {
        // "adr" matches any part of the full address number, while "adrges" needs an exact match.
        // "abt" also searches the department number as text.
        FilterTypes = new Dictionary<string, Expression<Func<AdrAdressen, string, bool>>>
        { 
            {
                "adr", (e, s) => e.AdrNrGes.Contains(s)
            },{
                "adrges", (e, s) => e.AdrNrGes == s
            },{
                "abt", (e, s) => e.Abteilung.Bezeichnung.Contains(s) || ("" + e.Abteilung.AbtNr).Contains(s)
            },{
                "name", (e, s) => e.Name.Contains(s) || e.Vorname.Contains(s) || e.Zusatz.Contains(s)
            },{
                "plz", (e, s) => e.Ort.PLZ.Contains(s)
            },{
                "ort", (e,  s) => e.Ort.Ort.Contains(s)
            }
        };
    }
}
