/*
 * Google is 0 and Apple is 1; a default value is Google.
 */
namespace Alvedor.Api.Model.Values.Push;

public enum DeviceType
{
    Google = 0,
    Apple = 1
}
