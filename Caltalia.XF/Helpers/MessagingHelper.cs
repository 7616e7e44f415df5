using System;
using Xamarin.Forms;

namespace Caltalia.XF.Helpers
{
    /// <summary>
    /// Messages go through Xamarin.Forms MessagingCenter. MessagingCenter keys on the sender
    /// type, so every message is sent and subscribed with IMessagingHelper as the sender type;
    /// any instance of this helper then reaches every subscriber.
    /// </summary>
    public class MessagingHelper : IMessagingHelper
    {
        public void Subscribe(object subscriber, string message, Action action) =>
            MessagingCenter.Subscribe<IMessagingHelper>(subscriber, message, _ => action());

        public void Subscribe<TArgs>(object subscriber, string message, Action<TArgs> action) =>
            MessagingCenter.Subscribe<IMessagingHelper, TArgs>(subscriber, message, (_, arg) => action(arg));

        public void Unsubscribe(object subscriber, string message) =>
            MessagingCenter.Unsubscribe<IMessagingHelper>(subscriber, message);

        public void Unsubscribe<TArgs>(object subscriber, string message) =>
            MessagingCenter.Unsubscribe<IMessagingHelper, TArgs>(subscriber, message);

        public void Send(string message) =>
            MessagingCenter.Send<IMessagingHelper>(this, message);

        public void Send<TArgs>(string message, TArgs arg) =>
            MessagingCenter.Send<IMessagingHelper, TArgs>(this, message, arg);
    }
}
