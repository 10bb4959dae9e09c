/*
 * Maps ServiceLog for Entity Framework Core with a three-part composite key, so a row is
 * identified only by service name, machine and its IP addresses together.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Alvedor.Api.Model.Entities.ServiceConsole;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Model.Configuration.ServiceConsole
{
    class ServiceConsoleEntityTypeConfiguration : IEntityTypeConfiguration<ServiceLog>
    {
        public void Configure(EntityTypeBuilder<ServiceLog> builder)
        {
            // Together these three values must be unique, so the same service on one machine needs
            // a distinct address value to get a second row.
            builder.HasKey(e => new { e.ServiceName, e.Machine, e.MachineIpAdresses });
        }
    }
}
