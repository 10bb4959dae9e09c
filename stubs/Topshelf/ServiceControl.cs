// Stand-in for Topshelf's ServiceControl and HostControl: the members 006's Service implements and its Program calls.
using System;

namespace Topshelf;

public interface ServiceControl
{
    bool Start(HostControl hostControl);

    bool Stop(HostControl hostControl);
}

public interface HostControl
{
    /// <summary>Bittet um mehr Zeit für Start oder Stopp; in der Konsole wird das nur protokolliert.</summary>
    void RequestAdditionalTime(TimeSpan timeRemaining);
}
