/*
 * Holds the path of the bnContrl.ini file, which Program registers as a scoped service.
 */
namespace Alvedor.Api.Svc;

public class BnContrlIniSettings(string path)
{
    public string Path { get; } = path;
}
