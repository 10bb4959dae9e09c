namespace Alvedor.Api.Service.Contracts
{
    /// <summary>
    /// Generischer Contract für den eigenen OptionItemConverter um den Typ dynamisch zu binden.
    /// Der Converter bestimmt anhand des Interfaces und des restlichen Json Modelles welche Instanz 
    /// es benöigt 
    /// </summary>
    public interface IOptionItem<out T>
    {
        T Key { get; }
        string Text { get; }
    }

    /// <summary>
    /// Both parameters are covariant, so IOptionItem&lt;int, DtoOrt&gt; can be used where
    /// IOptionItem&lt;int, object&gt; is expected.
    /// </summary>
    public interface IOptionItem<out TKey, out TValue> : IOptionItem<TKey>
    {
        TValue Value { get; }
    }
}
