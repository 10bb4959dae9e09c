/*
 * Jobs implementing this carry a Firmen list of mandants to run for.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Svc.Jobs;

internal interface IAlvedorMandatenAbhaenging
{
    public List<string> Firmen { get; set; }
}
