/*
 * Models a three-level tree of Anlagen. The Verzeichnis holds Rahmen nodes, each Rahmen holds
 * Gruppe nodes, and each Gruppe holds Wartungsanlagen typed as the base class, so a leaf carries
 * only AnlagenNr and Bezeichnung. Each constructor starts its child list as an empty HashSet, so a
 * freshly built node enumerates as empty rather than null. Because HashSet compares these classes
 * by reference, adding the same instance twice keeps only one copy.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Wartungswesen.Struktur;

public class DtoAnlagenStrukturBase
{
    public string AnlagenNr { get; set; }
    public string Bezeichnung { get; set; }
}

public class DtoAnlagenStrukturGruppe : DtoAnlagenStrukturBase
{
    public DtoAnlagenStrukturGruppe()
    {
        Wartungsanlagen = new HashSet<DtoAnlagenStrukturBase>();
    }

    public IEnumerable<DtoAnlagenStrukturBase> Wartungsanlagen { get; set; }
}

public class DtoAnlagenStrukturRahmen : DtoAnlagenStrukturBase
{
    public DtoAnlagenStrukturRahmen()
    {
        Gruppenanlagen = new HashSet<DtoAnlagenStrukturGruppe>();
    }


    public IEnumerable<DtoAnlagenStrukturGruppe> Gruppenanlagen { get; set; }
}

public class DtoAnlagenStrukturVerzeichnis
{
    public DtoAnlagenStrukturVerzeichnis()
    {
        Rahmenanlagen = new HashSet<DtoAnlagenStrukturRahmen>();
    }

    public IEnumerable<DtoAnlagenStrukturRahmen> Rahmenanlagen { get; set; }
}
