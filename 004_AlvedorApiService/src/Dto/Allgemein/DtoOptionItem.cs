using Alvedor.Api.Service.Contracts;

namespace Alvedor.Api.Service.Dto.Allgemein;

/// <summary>
/// Auswahleintrag (Schlüssel und Anzeigetext) für Listen und Comboboxen.
/// </summary>
public class DtoOptionItem<T> : IOptionItem<T>
{
    /// <summary>
    /// disabled and isDefault default to false, which gives a selectable entry that is not the
    /// default.
    /// </summary>
    public DtoOptionItem(T key, string text, bool disabled = false, bool isDefault = false)
    {
        Key = key;
        Text = text;
        Disabled = disabled;
        IsDefault = isDefault;
    }

    public T Key { get; set; }

    public string Text { get; set; }

    /// <summary>Der Eintrag wird angezeigt, ist aber nicht wählbar.</summary>
    public bool Disabled { get; set; }

    /// <summary>Der Eintrag ist die Vorgabe (z. B. die Standardabteilung).</summary>
    public bool IsDefault { get; set; }
}

/// <summary>
/// Auswahleintrag mit einem zusätzlichen Wert.
/// </summary>
public class DtoOptionItem<TKey, TValue> : DtoOptionItem<TKey>, IOptionItem<TKey, TValue>
{
    /// <summary>
    /// There is no isDefault parameter, so items with a value always start with IsDefault false.
    /// Set it afterwards if needed.
    /// </summary>
    public DtoOptionItem(TKey key, TValue value, string text, bool disabled = false)
        : base(key, text, disabled)
    {
        Value = value;
    }

    public TValue Value { get; set; }
}
