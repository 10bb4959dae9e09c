/*
 * Equality comparer for string-keyed notification infos, so that Distinct or a HashSet can drop
 * duplicate notifications. Two infos count as equal when their recipients match element by element
 * in the same order and app client, message type and subject agree; Id is not compared.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alvedor.Api.Service.Dto.Push.Comparer
{
    public class NotificationInfoComparer : IEqualityComparer<DtoNotificationInfo<string>>
    {
        #region IEqualityComparer

        public bool Equals(DtoNotificationInfo<string> x, DtoNotificationInfo<string> y)
        {
            return x != null
                && y != null
                && x.Empfaenger.SequenceEqual(y.Empfaenger)
                && x.AppClientId == y.AppClientId
                && x.MessageType == y.MessageType
                && x.Betreff == y.Betreff;
        }

        /// <summary>
        /// The hash leaves out the recipients, so infos differing only in recipients land in the
        /// same bucket and Equals tells them apart; a null subject hashes as an empty string
        /// instead of throwing.
        /// </summary>
        public int GetHashCode(DtoNotificationInfo<string> notificationInfo)
        {
            return (notificationInfo.Betreff ?? string.Empty).GetHashCode()
                 ^ notificationInfo.AppClientId.GetHashCode()
                 ^ notificationInfo.MessageType.GetHashCode()
                 ^ notificationInfo.AppClientId.GetHashCode()
                 ^ notificationInfo.MessageType.GetHashCode();
        }

        #endregion IEqualityComparer
    }
}
