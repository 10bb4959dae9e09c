/*
 * Internal contract that maps a HauptvorgangArt and a numeric status to its Hauptstatus display
 * text.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Services.Contracts;

namespace Alvedor.Api.Service.Services.Contracts
{
    internal interface IStatusService
    {
        string GetHauptstatusText(HauptvorgangArt vorgangsart, int status);
    }
}
