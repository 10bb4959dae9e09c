/*
 * Lets derived parameter classes report which of their public properties are set, checked by
 * reflection at call time.
 */
using System.Linq;

namespace Alvedor.Api.Service.Dto
{
    public abstract class DtoParameterBase
    {
        public string[] GetModifiedProperties()
        {
            // Non-null counts as modified, so non-nullable value-type properties are always
            // listed, while an unset string or nullable property is skipped.
            return GetType()
                .GetProperties()
                .Where(p => p.GetValue(this) != null)
                .Select(p => p.Name)
                .ToArray();
        }
    }
}
