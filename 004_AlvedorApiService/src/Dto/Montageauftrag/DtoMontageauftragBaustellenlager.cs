/*
 * Turns a looked-up Vorgang and container project into an API result object. Result checks Vorgang
 * first, then ContainerProjekt, and returns a failure with a German message for the first one that
 * is null. Otherwise it returns a success carrying both storage flags.
 */
using Alvedor.Api.Service.Dto.Baustellenlager;
using Alvedor.Api.Service.Dto.Result;

namespace Alvedor.Api.Service.Dto.Montageauftrag;

public class DtoMontageauftragBaustellenlager
{
    public string Montageauftragsnummer { get; set; }
    public DtoVorgang Vorgang { get; set; }
    public DtoBaustellenlagerContainerProjekt ContainerProjekt { get; set; }

    /// <summary>
    /// A missing container project reads as false here, so the success payload never holds nulls.
    /// </summary>
    private bool KommissionslagerVorhanden => ContainerProjekt?.KommissionslagerVorhanden ?? false;
    private bool BaustellenlagerVorhanden => ContainerProjekt?.BaustellenlagerVorhanden ?? false;

    public DtoResultBase Result
    {
        get
        {
            // When both are null, this check wins and only the Vorgang message is returned.
            if (Vorgang == null)
            {
                return new DtoResultFailure("Der Vorgang konnte nicht gefunden werden oder es darf nicht darauf zugegriffen werden.");
            }

            if (ContainerProjekt == null)
            {
                return new DtoResultFailure("Das Projekt konnte nicht gefunden werden oder es darf nicht darauf zugegriffen werden.");
            }

            return new DtoResultSuccess<DtoBaustellenlagerVorhanden>(new DtoBaustellenlagerVorhanden
            {
                BaustellenlagerVorhanden = BaustellenlagerVorhanden,
                KommissionslagerVorhanden = KommissionslagerVorhanden
            });
        }
    }
}
