// Stands in for the export, dictionary and variable types of evrilix.Reporting (List & Label, not served): data holders only, no renderer.
using System;
using System.Collections.Generic;
namespace evrilix.Reporting;

public enum LlAutoMasterMode
{
    AsFields
}

public enum LlExportTarget
{
    Pdf
}

public class ExportConfiguration
{
    public ExportConfiguration(LlExportTarget target, string exportFile, string projectFile)
    {
        ProjectFile = projectFile;
    }

    public string ProjectFile { get; }
}

public class DesignerDictionary
{
    public TableCollection Tables { get; } = new();
}

/// <summary>Tables by name with the display name the designer shows.</summary>
public class TableCollection : Dictionary<string, string>
{
}

/// <summary>Objects whose public properties become report variables.</summary>
public class VariableCollection : List<object>
{
    public void AddFromObject(object source) => Add(source);
}
