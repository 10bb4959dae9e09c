/*
 * Configures RaumbuchVerzeichnisStrukturProjekt with IdVz as its primary key, since that name does
 * not match the Id naming convention EF would otherwise detect.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class RaumbuchVerzeichnisStrukturProjektEntityTypeConfiguration : IEntityTypeConfiguration<RaumbuchVerzeichnisStrukturProjekt>
    {
        public void Configure(EntityTypeBuilder<RaumbuchVerzeichnisStrukturProjekt> builder)
        {
            builder.HasKey(e => e.IdVz);
        }
    }
}
