using System.Collections.Generic;
using Branevia.Messaging;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>
    /// The rules that the screens and services rest on: message delivery, bindings, UI states.
    /// </summary>
    [Collection("Engine")]
    public class FrameworkTests
    {
        public class BaseMessage
        {
        }

        public class DerivedMessage : BaseMessage
        {
        }

        public class OtherMessage
        {
        }

        public FrameworkTests()
        {
            MessageRouter.Reset();
        }

        [Fact]
        public void RaisedMessageReachesOnlyTheListenersOfItsType()
        {
            List<string> received = new List<string>();
            System.Action<DerivedMessage> derived = m => received.Add("derived");
            MessageRouter.AddListener<BaseMessage>(m => received.Add("base"));
            MessageRouter.AddListener(derived);
            MessageRouter.AddListener<OtherMessage>(m => received.Add("other"));

            MessageRouter.RaiseMessage(new DerivedMessage());
            Assert.Equal(new[] { "derived" }, received);

            MessageRouter.RemoveListener(derived);
            MessageRouter.RaiseMessage(new DerivedMessage());
            Assert.Equal(new[] { "derived" }, received);
        }
    }
}
