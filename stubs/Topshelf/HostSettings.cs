// Stand-in for Topshelf's HostSettings: only ServiceName, which 006's Program reads in ConstructUsing.
namespace Topshelf;

public class HostSettings
{
    public string ServiceName { get; internal set; }
}
