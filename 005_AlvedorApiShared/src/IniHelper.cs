/*
 * Parses INI text into (section, key, value) entries and returns the first value matching a
 * section and key, ignoring case; files are read as ISO-8859-1. Each lookup parses the whole input
 * again into _iniValues, so concurrent calls on one instance would overwrite each other's list.
 */
using Alvedor.Api.Shared.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Alvedor.Api.Shared;

public class IniHelper : IIniHelper
{
    private const string DefaultBnContrlIniEncoding = "iso-8859-1";

    private List<(string Section, string Name, string Value)> _iniValues;

    public string GetIniValue(string path, string section, string valueName)
    {
        return GetIniValue(File.ReadAllLines(path, Encoding.GetEncoding(DefaultBnContrlIniEncoding)), section, valueName);
    }

    public string GetIniValue(string[] lines, string section, string valueName)
    {
        ParseIniDataWithSections(lines);
        if (_iniValues.Count == 0)
        {
            return "";
        }

        // Keys before any section header are stored under the empty section; for duplicate keys
        // the first one in file order wins.
        var values = _iniValues.Where(s => s.Name != null && s.Section != null && s.Section.Equals(section, StringComparison.CurrentCultureIgnoreCase) && s.Name.Equals(valueName, StringComparison.CurrentCultureIgnoreCase));
        var valuesArray = values as (string Section, string Name, string Value)[] ?? values.ToArray();
        if (valuesArray.Any())
        {
            return valuesArray.ElementAt(0).Value;
        }

        return "";
    }

    private void ParseIniDataWithSections(string[] iniData)
    {
        List<(string Section, string Name, string Value)> iniValuesTmp = new List<(string Section, string Name, string Value)>();
        // Keeps only non-blank lines that do not start with ';' and contain '[' or '='.
        var data = iniData.Where(t => !string.IsNullOrEmpty(t.Trim()) && !t.StartsWith(";") && (t.Contains('[') || t.Contains('='))).ToList();
        if (data.Count == 0)
        {
            _iniValues = iniValuesTmp;
        }

        string section = "";
        foreach (var row in data.Select(row => row.TrimStart()))
        {
            if (row.StartsWith("["))
            {
                section = row.Trim().TrimStart('[').TrimEnd(']');
            }
            else
            {
                int iPos = row.IndexOf('=');
                if (iPos > 0)
                {
                    // Splits at the first '=' and trims spaces and double quotes from the value,
                    // so 'Name = "abc"' gives ('Name', 'abc'); a line starting with '=' has no key
                    // and is skipped.
                    iniValuesTmp.Add((section, row[..iPos].Trim(), row[(iPos + 1)..].Trim().Trim('\"')));
                }
            }
        }

        _iniValues = iniValuesTmp;
    }
}
