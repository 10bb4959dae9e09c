/*
 * Fields shared by every notification form: message type, typed id, subject and app client; T must
 * implement IEquatable so ids compare by value.
 */
using Alvedor.Api.Service.Enums.Push;
using Alvedor.Api.Model.Values.Push;
using System;

namespace Alvedor.Api.Service.Dto.Push
{
    public class DtoNotificationBase<T> where T : IEquatable<T>
    {
        public MessageType MessageType { get; set; }
        public T Id { get; set; }
        public string Betreff { get; set; }
        public AppClientId AppClientId { get; set; }
    }
}
