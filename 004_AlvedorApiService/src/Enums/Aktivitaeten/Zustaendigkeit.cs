/*
 * Responsibility filter with display names, where Alle takes 0, so ZurInfo is 2 here but 1 in
 * ZustaendigkeitAktivitaetenVerwaltung.
 */
using System.ComponentModel.DataAnnotations;

namespace Alvedor.Api.Service.Enums.Aktivitaeten
{

/// <summary>
/// Kommt von AktivitaetenDevExGridRows.ssf
/// </summary>
public enum Zustaendigkeit {
		[Display(Name="Alle")]
			Alle,
		[Display(Name="Zur Info und zuständig")]
			ZurInfoUndZustaendig,
		[Display(Name="Zur Info")]
			ZurInfo,
		[Display(Name="Zuständig gesetzt")]
			Zustaendig
		
	}
}
