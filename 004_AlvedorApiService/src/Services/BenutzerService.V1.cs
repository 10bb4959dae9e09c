namespace Alvedor.Api.Service.Services
{
}
