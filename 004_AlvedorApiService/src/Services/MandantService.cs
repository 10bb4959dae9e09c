/*
 * Returns the Firmen entries a login may use by delegating to IMandantHelper, which does the
 * querying and caching. When the helper's set has elements, that set is returned. Otherwise the
 * helper's cached check for any LogFirmen rows decides between an empty array and null, so callers
 * can tell "no access" from "no data".
 */
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Shared;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services
{
    internal class MandantService: IMandantService
    {
        #region Fields

        private readonly ILogger<IMandantService> _logger;
        private readonly IMandantHelper _mandantHelper;

        #endregion

        #region Constructor

        public MandantService(
            ILogger<MandantService> logger,
            IMandantHelper            mandantHelper)
        {
            _logger         = logger;
            _mandantHelper  = mandantHelper;
        }

        #endregion

        #region Allgemein

        /// <inheritdoc/>
        public async Task<IEnumerable<DtoMandant>> GetFuerBenutzerZulaessigeMandantenAsync(
            string anmeldekuerzel)
        {
            _logger.LogTrace("{Method} ({anmeldekuerzel})", 
                nameof(GetFuerBenutzerZulaessigeMandantenAsync), anmeldekuerzel);

            HashSet<DtoMandant> result = await _mandantHelper.GetFuerBenutzerZulaessigeMandantenAsync(anmeldekuerzel);
            // A null result and an empty result from the helper both fall through to the existence
            // check below.
            if (result != null && result.Count > 0)
                return result;
            
            // wenn es Firmen gibt, der Benutzer aber keiner zugeordnet ist, wird eine leere Liste zurückgegeben,
            // gibt es noch gar keine Firmen, dann null
            return (await _mandantHelper.GetAnyFirmenAsync())
                       ? Array.Empty<DtoMandant>()
                       : null;
        }

        #endregion
    }
}
