/*
 * Common base of all search hits. LookupType is set once by each subclass constructor and has no
 * setter, so it cannot change afterwards. Equality treats two hits as the same result when their
 * LookupType matches and their Vorgangsnummer matches ignoring case.
 */
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using System;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public abstract class DtoVorgangSucheErgebnisBase
    {
        protected DtoVorgangSucheErgebnisBase(LookupType lookupType)
        {
            LookupType = lookupType;
        }

        public LookupType LookupType { get; }
        public string Vorgangsnummer { get; set; }

        /// <summary>
        /// Diese Eigenschaft dient nur zur Anzeige im Frontend.
        /// </summary>
        public string Vorgangsbezeichnung { get; set; }

        public Bezugsart Bezugsart { get; set; }
        public string Bezugsnummer { get; set; }
        public TransferReason? TransferReason { get; set; }

        /// <summary>
        /// For example, "p-100" and "P-100" with the same LookupType are equal. The concrete
        /// subclass and all other fields are not compared, and two null numbers count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is DtoVorgangSucheErgebnisBase a &&
                   string.Equals(Vorgangsnummer, a.Vorgangsnummer, StringComparison.CurrentCultureIgnoreCase) &&
                   LookupType == a.LookupType;
        }

        /// <summary>
        /// This combines the same two fields that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(Vorgangsnummer, LookupType);
        }
    }
}
