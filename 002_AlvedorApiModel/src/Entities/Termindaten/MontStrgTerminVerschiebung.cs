/*
 * Record of a moved appointment. It holds the old and new start and end times, who created and
 * edited it, and sync fields for whether the change was accepted and a remark on it.
 */
namespace Alvedor.Api.Model.Entities.Termindaten
{
    public partial class MontStrgTerminVerschiebungMm
    {
        public int AutoId { get; set; }
        public System.Nullable<int> TerminId { get; set; }
        public string CreateUser { get; set; }
        public System.Nullable<System.DateTime> CreateDate { get; set; }
        public string EditUser { get; set; }
        public System.Nullable<System.DateTime> EditDate { get; set; }
        /// <summary>
        /// The four Alt/Neu times are separate nullable values; nothing here checks that a start
        /// precedes its end.
        /// </summary>
        public System.Nullable<System.DateTime> TerminVonAlt { get; set; }
        public System.Nullable<System.DateTime> TerminBisAlt { get; set; }
        public System.Nullable<System.DateTime> TerminVonNeu { get; set; }
        public System.Nullable<System.DateTime> TerminBisNeu { get; set; }
        public string Beschreibung { get; set; }
        /// <summary>
        /// MMSync is a plain bool, so it reads false until set.
        /// </summary>
        public bool MMSync { get; set; }
        public System.Nullable<System.DateTime> MMSyncAm { get; set; }
        public System.Nullable<int> ActionKey { get; set; }
        public System.Nullable<int> fkMontJournID { get; set; }
        public System.Nullable<int> Hauptmonteur { get; set; }
        public System.Nullable<bool> MMAenderungAkzeptiert { get; set; }
        public string MMAenderungBemerkung { get; set; }
    }
}
