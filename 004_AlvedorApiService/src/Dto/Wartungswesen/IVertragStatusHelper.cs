namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    internal interface IVertragStatusHelper
    {
        /// <summary>
        /// Both methods return void, so their effects are visible only through the passed
        /// DtoVertragBase.
        /// </summary>
        void EnsureIntegrity(DtoVertragBase vertrag);

        /// <summary>
        /// Errechnet anhand von Vertrag.EndeBefristet,EndeDatum und Vertrag.Laufzeit den für den mittleren Status benötigten DtoVertragBase.VertragStatus
        /// 
        /// EndeBefristet   | EndeDatum | Laufzeit  => Status
        /// ----------------|-----------|----------
        /// true            | NULL      | > 0       => Laufend
        /// true            | SET       | 0         => Laufend  
        /// true            | SET       | > 0       => Inkludiert Laufzeittabelle 
        /// false           | NULL      | 0         => Unbefristete Dauer
        /// false           | NULL      | > 0       => Laufend
        /// </summary>
        void ResolveVertragStatus(DtoVertragBase vertrag);
    }
}
