/*
 * Contract for name-based messaging: Subscribe registers an action per subscriber and message,
 * Unsubscribe removes it, and Send publishes a message, optionally with a typed argument.
 */
using System;

namespace Caltalia.XF.Helpers
{
    public interface IMessagingHelper
    {
        void Subscribe(object subscriber, string message, Action action);

        void Subscribe<TArgs>(object subscriber, string message, Action<TArgs> action);

        void Unsubscribe(object subscriber, string message);

        void Unsubscribe<TArgs>(object subscriber, string message);

        void Send(string message);

        void Send<TArgs>(string message, TArgs arg);
    }
}
