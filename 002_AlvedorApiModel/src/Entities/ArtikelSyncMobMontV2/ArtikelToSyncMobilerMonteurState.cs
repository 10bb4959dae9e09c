using Alvedor.Api.Model.Values;
using System;

namespace Alvedor.Api.Model.Entities.ArtikelSyncMobMontV2
{
    public partial class ArtikelToSyncMobilerMonteurState
    {
        /// <summary>
        /// Holds the index state of the article sync, an optional since time and an optional last
        /// build time stored as a long.
        /// </summary>
        public ArtikelToSyncIndexState IndexState { get; set; }
        public DateTime? Since { get; set; }
        public long? LastIndexBuildTime { get; set; }
    }
}
