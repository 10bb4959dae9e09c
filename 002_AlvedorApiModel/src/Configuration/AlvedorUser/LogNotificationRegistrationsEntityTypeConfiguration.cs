/*
 * Maps LogNotificationRegistrations to the table logNotifyRegs and keys it on Id.
 */
using Alvedor.Api.Model.Entities.AlvedorUser;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.AlvedorUser
{
    public class LogNotificationRegistrationsEntityTypeConfiguration : IEntityTypeConfiguration<LogNotificationRegistrations>
    {
        public void Configure(EntityTypeBuilder<LogNotificationRegistrations> builder)
        {
            // Without ToTable, EF Core would derive the table name from the type or DbSet name.
            builder.ToTable("logNotifyRegs");
            builder.HasKey(l => l.Id);
        }
    }
}
