using System.Net;

namespace Ralvira.Api
{
    /// <summary>What every Ralvira service call answers: the HTTP status and any error text.</summary>
    public class RalviraResponse
    {
        public HttpStatusCode httpStatusCode;
        public string error;
    }
}
