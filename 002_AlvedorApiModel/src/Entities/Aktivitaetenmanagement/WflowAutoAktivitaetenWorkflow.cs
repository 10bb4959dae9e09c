/*
 * Connects two automatic activities as parent and child, each as an id beside its object, under a
 * string WorkFlowKey.
 */
namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public class WflowAutoAktivitaetenWorkflow
{
    public string? WorkFlowKey { get; set; }
    public int? AutoAktivitaetenIdParent { get; set; }
    public WflowAutoAktivitaeten? AutoAktivitaetenParent { get; set; }
    public int? AutoAktivitaetenIdChild { get; set; }
    public WflowAutoAktivitaeten? AutoAktivitaetenChild { get; set; }
}
