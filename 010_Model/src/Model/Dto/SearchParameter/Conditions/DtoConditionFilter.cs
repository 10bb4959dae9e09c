/*
 * Generic filter pair of type and value text.
 */
namespace Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter.Conditions;

public class DtoConditionFilter
{
    public string Typ { get; set; }
    public string Value { get; set; }
}
