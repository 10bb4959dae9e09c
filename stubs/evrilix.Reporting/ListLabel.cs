// Stands in for evrilix.Reporting.ListLabel (List & Label report engine, not served): a plain object without a renderer.
using System;
namespace evrilix.Reporting;

public class ListLabel
{
    // Members DruckService and its subclasses (004) call.
    public object DataSource { get; set; }
    public string DataMember { get; set; }
    public LlAutoMasterMode AutoMasterMode { get; set; }
    public DesignerDictionary Dictionary { get; } = new();
    public VariableCollection Variables { get; } = new();

    /// <summary>There is no renderer here: exporting a project always fails.</summary>
    public void Export(ExportConfiguration configuration) =>
        throw new NotSupportedException($"List & Label is not available here; the project \"{configuration.ProjectFile}\" cannot be exported.");
}
