/*
 * Describes one measurement kind: an Art text and up to 50 MesswertTyp labels. The property names
 * match the type slots of DtoMessdaten, so MesswertTyp07 here pairs with MesswertTyp07 and
 * Messwert07 there by number alone. No other link between the two classes is declared.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public class DtoMessdatenArt
    {
        /// <summary>
        /// Id is nullable, so a kind that has not been given an id carries null rather than 0.
        /// </summary>
        public int? Id { get; set; }

        /// <summary>
        /// Art is free text; nothing in this class limits its length or checks it against
        /// DtoMessdaten.Art.
        /// </summary>
        public string Art { get; set; }

        /// <summary>
        /// Labels are plain strings and may be null; an unused slot is simply left null.
        /// </summary>
        public string MesswertTyp01 { get; set; }

        public string MesswertTyp02 { get; set; }

        public string MesswertTyp03 { get; set; }

        public string MesswertTyp04 { get; set; }

        public string MesswertTyp05 { get; set; }

        public string MesswertTyp06 { get; set; }

        public string MesswertTyp07 { get; set; }

        public string MesswertTyp08 { get; set; }

        public string MesswertTyp09 { get; set; }

        public string MesswertTyp10 { get; set; }

        public string MesswertTyp11 { get; set; }

        public string MesswertTyp12 { get; set; }

        public string MesswertTyp13 { get; set; }

        public string MesswertTyp14 { get; set; }

        public string MesswertTyp15 { get; set; }

        public string MesswertTyp16 { get; set; }

        public string MesswertTyp17 { get; set; }

        public string MesswertTyp18 { get; set; }

        public string MesswertTyp19 { get; set; }

        public string MesswertTyp20 { get; set; }

        public string MesswertTyp21 { get; set; }

        public string MesswertTyp22 { get; set; }

        public string MesswertTyp23 { get; set; }

        public string MesswertTyp24 { get; set; }

        public string MesswertTyp25 { get; set; }

        public string MesswertTyp26 { get; set; }

        public string MesswertTyp27 { get; set; }

        public string MesswertTyp28 { get; set; }

        public string MesswertTyp29 { get; set; }

        public string MesswertTyp30 { get; set; }

        public string MesswertTyp31 { get; set; }

        public string MesswertTyp32 { get; set; }

        public string MesswertTyp33 { get; set; }

        public string MesswertTyp34 { get; set; }

        public string MesswertTyp35 { get; set; }

        public string MesswertTyp36 { get; set; }

        public string MesswertTyp37 { get; set; }

        public string MesswertTyp38 { get; set; }

        public string MesswertTyp39 { get; set; }

        public string MesswertTyp40 { get; set; }

        public string MesswertTyp41 { get; set; }

        public string MesswertTyp42 { get; set; }

        public string MesswertTyp43 { get; set; }

        public string MesswertTyp44 { get; set; }

        public string MesswertTyp45 { get; set; }

        public string MesswertTyp46 { get; set; }

        public string MesswertTyp47 { get; set; }

        public string MesswertTyp48 { get; set; }

        public string MesswertTyp49 { get; set; }

        /// <summary>
        /// This is the last of the 50 slots. Adding more means adding the same numbered properties
        /// to DtoMessdaten as well, or the two stop matching by name.
        /// </summary>
        public string MesswertTyp50 { get; set; }
    }
}
