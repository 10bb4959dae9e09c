/*
 * Outgoing notification bound to one app client at construction, carrying its recipients as device
 * entries rather than plain strings.
 */
using Alvedor.Api.Model.Values.Push;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Push
{
    public class DtoNotification<T> : DtoNotificationBase<T> where T : System.IEquatable<T>
    {
        public DtoNotification(AppClientId appClientId)
        {
            AppClientId = appClientId;
        }

        public IEnumerable<DtoEmpfaenger> Empfaenger { get; set; }
    }
}
