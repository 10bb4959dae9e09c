/*
 * Factory that returns a ListLabel reporting object from evrilix.Reporting.
 */
using evrilix.Reporting;

namespace Alvedor.Api.Service.Services.Druck.Contracts
{
    public interface IListLabelFactory
    {
        ListLabel CreateListLabel();
    }
}
