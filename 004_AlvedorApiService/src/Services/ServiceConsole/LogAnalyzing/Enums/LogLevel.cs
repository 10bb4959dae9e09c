/*
 * Defines an internal enum of six log levels whose Description texts name the matching Serilog
 * LogEventLevel member through nameof, so a renamed Serilog member breaks the build instead of
 * leaving a stale text.
 */
using System.ComponentModel;

namespace Alvedor.Api.Service.Services.ServiceConsole.LogAnalyzing.Enums;

/// <summary>
/// Members carry no explicit values, so they run from 0 for Verbose to 5 for Fatal, in the same
/// order as Serilog's LogEventLevel.
/// </summary>
internal enum LogLevel
{
    [Description($"See Serilog Enricher MessageTemplateRenderingEnricher: {nameof(Serilog.Events.LogEventLevel.Verbose)}")]
    Verbose,

    [Description($"See Serilog Enricher MessageTemplateRenderingEnricher: {nameof(Serilog.Events.LogEventLevel.Debug)}")]
    Debug,

    /// <summary>
    /// Info is the one member whose name differs from its Serilog counterpart Information; its
    /// Description also names TaskDebugService.
    /// </summary>
    [Description($"See Serilog Enricher MessageTemplateRenderingEnricher: {nameof(Serilog.Events.LogEventLevel.Information)}; Given by TaskDebugService")]
    Info,

    [Description($"See Serilog Enricher MessageTemplateRenderingEnricher: {nameof(Serilog.Events.LogEventLevel.Warning)}")]
    Warning,

    [Description($"See Serilog Enricher MessageTemplateRenderingEnricher: {nameof(Serilog.Events.LogEventLevel.Error)}")]
    Error,

    [Description($"See Serilog Enricher MessageTemplateRenderingEnricher: {nameof(Serilog.Events.LogEventLevel.Fatal)}")]
    Fatal
}
