using Alvedor.Api.Service.Enums.Zeiterfassung;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Zeiterfassung
{
    public class DtoZeiterfassungResults
    {
        /// <summary>
        /// Both lists exist from the start, so one batch can report successes and errors side by
        /// side and an empty batch yields two empty lists.
        /// </summary>
        public DtoZeiterfassungResults()
        {
            Success = new List<DtoZeiterfassungResultSuccess>();
            Error = new List<DtoZeiterfassungResultError>();
        }

        public IList<DtoZeiterfassungResultSuccess> Success { get; set; }

        public IList<DtoZeiterfassungResultError> Error { get; set; }
    }

    public abstract class DtoZeiterfassungResultBase
    {
        /// <summary>
        /// Enthält im Falle einer abgelehnten Zeiterforassung die Client-Id des betroffenen Datensatzes,
        /// im Falle einer akzeptierten Zeiterfassung die Client-Id des Datensatzes, welcher akzeptiert wurde
        /// </summary>
        public int ClientId { get; set; }

        public int PersonalNr { get; set; }
    }

    public class DtoZeiterfassungResultSuccess : DtoZeiterfassungResultBase
    {
        /// <summary>
        /// The server id is long while ClientId is int; the two ranges differ.
        /// </summary>
        public long ServerId { get; set; }
    }

    public class DtoZeiterfassungResultError : DtoZeiterfassungResultBase
    {
        /// <summary>
        /// The property name matches the Error list in DtoZeiterfassungResults but holds a single
        /// code.
        /// </summary>
        public Fehlernummer Error { get; set; }
    }
}
