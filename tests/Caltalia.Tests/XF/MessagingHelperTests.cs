using System.Collections.Generic;
using Caltalia.XF.Helpers;
using Xunit;

namespace Caltalia.Tests.XF
{
    public class MessagingHelperTests
    {
        /// <summary>
        /// The app resolves the helper in several places (and a new one after a forced login), so
        /// a message sent through one instance must reach a subscriber of another.
        /// </summary>
        [Fact]
        public void DeliversAcrossInstancesUntilUnsubscribed()
        {
            var subscriber = new object();
            var received = new List<string>();
            IMessagingHelper sending = new MessagingHelper(), subscribing = new MessagingHelper();
            subscribing.Subscribe(subscriber, "Test.Plain", () => received.Add("plain"));
            subscribing.Subscribe<string>(subscriber, "Test.Args", arg => received.Add(arg));

            sending.Send("Test.Plain");
            sending.Send("Test.Args", "page");
            subscribing.Unsubscribe(subscriber, "Test.Plain");
            subscribing.Unsubscribe<string>(subscriber, "Test.Args");
            sending.Send("Test.Plain");
            sending.Send("Test.Args", "again");

            Assert.Equal(new[] { "plain", "page" }, received);
        }
    }
}
