/*
 * Holds a three-part version number. The parameterless constructor leaves all parts at 0, and
 * ToString joins them with dots: for example, 2, 5 and 17 give "2.5.17".
 */
namespace Alvedor.Api.Service.Dto.Core;

public class DtoVersion
{
    public DtoVersion()
    {
           
    }

    public DtoVersion(int major, int minor, int build)
    {
        Major = major;
        Minor = minor;
        Build = build;
    }

    public int Major { get; set; }
    public int Minor { get; set; }
    public int Build { get; set; }
        
    public override string ToString()
    {
        return $"{Major}.{Minor}.{Build}";
    }
}
