/*
 * Contract through which callers reach the article context's three DbSets and dispose it when
 * done.
 */
using System;
using Alvedor.Api.Models.Artikel.Entities;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Models.Artikel;

public interface IArtikelDbContext : IDisposable
{
    DbSet<ArtSatzA> ArtSatzA { get; set; }

    DbSet<ArtSatzB> ArtSatzB { get; set; }
    
    DbSet<ArtikelToSyncMobilerMonteur> ArtikelToSyncMobilerMonteur { get; set; }
}
