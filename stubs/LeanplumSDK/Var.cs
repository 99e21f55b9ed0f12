// Stand-in for the Leanplum SDK (variables and the types its files in src name): no Leanplum server here, so a variable keeps its default; see README.md.
using System.Collections.Generic;

namespace LeanplumSDK
{
    public delegate void VariableCallback();

    public abstract class Var
    {
        private static readonly Dictionary<string, Var> Defined = new Dictionary<string, Var>();

        public string Name { get; protected set; }

        /// <summary>The variable of that name; the first definition's default stands.</summary>
        public static Var<U> Define<U>(string name, U defaultValue)
        {
            Var existing;
            if (Defined.TryGetValue(name, out existing) && existing is Var<U>)
            {
                return (Var<U>)existing;
            }
            var variable = new Var<U>(name, defaultValue);
            Defined[name] = variable;
            return variable;
        }
    }

    public class Var<U> : Var
    {
        /// <summary>Raised when the server sends a new value, which this stand-in never receives.</summary>
        public event VariableCallback ValueChanged;

        internal Var(string name, U defaultValue)
        {
            Name = name;
            DefaultValue = defaultValue;
            Value = defaultValue;
        }

        public U DefaultValue { get; private set; }

        public U Value { get; private set; }
    }

    public interface ISocket
    {
    }
}

namespace LeanplumSDK.SocketIOClient
{
    public enum SocketIOMessageTypes
    {
        Disconnect = 0,
        Connect = 1,
        Heartbeat = 2,
        Message = 3,
        Event = 5,
        Error = 7,
    }
}

namespace LeanplumSDK.SocketIOClient.Messages
{
    public class JsonEncodedEventMessage
    {
    }
}

namespace LeanplumSDK.WebSocketSharp.Net
{
    [System.Flags]
    public enum AuthenticationSchemes
    {
        None = 0,
        Basic = 8,
    }

    public class HttpListenerRequest
    {
    }
}
