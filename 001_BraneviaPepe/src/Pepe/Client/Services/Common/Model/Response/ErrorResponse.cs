using Pepe.Client.Services.Transport.error;

namespace Pepe.Client.Services.Common.Model.Response
{
    /// <summary>
    /// An error answer: the HTTP status code (0 when no answer came), and for a 299 answer the
    /// custom error that its binary Thrift body holds (null for any other answer).
    /// </summary>
    public class ErrorResponse : ThriftStruct
    {
        public const int CustomErrorCode = 299;

        public int Code { get; set; }

        [ThriftField(1)] public TCustomError customError { get; set; }
    }
}
