/*
 * Supplies seven init-only lookup tables, each mapping an integer code to its display text. None
 * is initialised, so any table left out of the object initializer stays null.
 */
using System.Collections.Generic;
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Service.Dto.HalloPetra;

public class DtoSetup
{
    public IDictionary<int, string> AdressartenLookup { get; init; }
    public IDictionary<int, string> KontaktartenLookup { get; init; }
    public IDictionary<int, string> KontaktartTypLookup { get; init; }
    public IDictionary<int, string> SperrvermerkLookup { get; init; }
    public IDictionary<int, string> AktivitaetVorgangsartLookup { get; init; }
    public IDictionary<int, string> AktivitaetStatusLookup { get; init; }
    public IDictionary<int, string> AnlagenartLookup { get; init; }
}
