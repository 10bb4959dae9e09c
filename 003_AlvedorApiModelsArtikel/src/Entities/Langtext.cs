/*
 * Entity for table LANGTEXT, keyed by LangtextNr; Text and TextRtf map to columns Langtext and
 * LangtextRTF.
 */
using System;

namespace Alvedor.Api.Models.Artikel.Entities;

public class Langtext
{
    public string? LangtextNr { get; set; }

    public string? Text { get; set; }

    public string? Pruffeld { get; set; }

    public string? AbhNr { get; set; }

    public DateTime? AbhDat { get; set; }

    public string? TextRtf { get; set; }
}
