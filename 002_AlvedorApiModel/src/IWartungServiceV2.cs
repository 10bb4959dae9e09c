/*
 * Internal interface with one settable bool, WartungV2, visible only inside this assembly.
 */
namespace Alvedor.Api.Model;

internal interface IWartungServiceV2
{
    bool WartungV2 { get; set; }
}
