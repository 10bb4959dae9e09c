using Alvedor.Api.Service.Enums;
using Alvedor.Api.Service.Enums.MobilerMonteur;

namespace Alvedor.Api.Service.Dto.MobilerMonteur
{
   public class DtoMobilerMonteurArbeitsvorratFilter
   {
      /// <summary>
      /// TerminFilter and MonteurFilter are not created here. Both are null unless the caller sends
      /// them.
      /// </summary>
      public DtoMobilerMonteurArbeitsvorratTerminFilter TerminFilter { get; set; }
      public DtoMobilerMonteurArbeitsvorratMonteurFilter MonteurFilter { get; set; }
      public int Count { get; set; }
      public int Offset { get; set; }
      /// <summary>
      /// Legt die Sortierung fest.
      /// Wird der Wert nicht gesetzt, so wird die Sortierung der Auftragssuche verwendet.
      /// </summary>
      public SortierungArt? SortierungArt { get; set; }

      /// <summary>
      /// Bestimmt nach welcher Spelate die Sortaierung ausgeführt wird
      /// </summary>
      public ArbeitsvorratFilterSpalte? FilterSpalte { get; set; }   
   }

   public class DtoMobilerMonteurArbeitsvorratTerminFilter
   {
      public bool TerminVorhanden { get; set; }
      /// <summary>
      /// Either bound may be null independently, so a range can be open on one side.
      /// </summary>
      public DateTime? TerminVon { get; set; }
      public DateTime? TerminBis { get; set; }
   }
   
   public class DtoMobilerMonteurArbeitsvorratMonteurFilter
   {
      /// <summary>
      /// Nullable, so null stays distinct from any personnel number.
      /// </summary>
      public int? PersonalNr { get; set; }
   }
   
}
