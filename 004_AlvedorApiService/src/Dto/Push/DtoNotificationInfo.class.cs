/*
 * Notification variant whose recipients are plain strings rather than device entries.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Push
{
    public class DtoNotificationInfo<T> : DtoNotificationBase<T> where T : System.IEquatable<T>
    {
        public IEnumerable<string> Empfaenger { get; set; }
    }
}
