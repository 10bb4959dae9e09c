/*
 * Minimal project reference holding number and label, used as the base that DtoSearchResultProjekt
 * extends with address texts and status.
 */
namespace Alvedor.Api.Service.Dto.Projekte
{
    public class DtoProjekt                                                                            
    {
        public string ProjNr { get; set; }                                                                                            
        public string ProjBezeichnung { get; set; }                                                                                     
    } 
}
