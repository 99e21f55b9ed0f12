using System;
using System.Collections.Generic;
using Pepe.Client.Services.Common.Handler;
using Pepe.Client.Services.Common.Model.Response;
using Thrift.Protocol;

namespace Pepe.Client.Services.Common.Model
{
    public class Request<TR, TE> : Executor.Request where TR : TBase where TE : ErrorResponse
    {
        private readonly Action<TR> _successResponseCallback;
        private readonly Action<TE> _errorResponseCallback;
        private readonly Action<ParsedServiceResponse<TR>> _successParsedServiceResponseCallback;

        public Request(string servicePath, Action<TR> successResponseCallback, Action<TE> errorResponseCallback,
            Action<ParsedServiceResponse<TR>> successParsedServiceResponseCallback)
            : base(servicePath)
        {
            _successResponseCallback = successResponseCallback;
            _errorResponseCallback = errorResponseCallback;
            _successParsedServiceResponseCallback = successParsedServiceResponseCallback;
        }

        public override byte[] GetRequestBuffer()
        {
            return new byte[0];
        }

        public void OnSuccessCallback(TR response)
        {
            if (_successResponseCallback != null)
            {
                _successResponseCallback(response);
            }
        }

        public void OnErrorCallback(TE error)
        {
            if (_errorResponseCallback != null)
            {
                _errorResponseCallback(error);
            }
        }

        internal override void Complete(bool isError, int code, byte[] data, IList<IErrorHandler> errorHandlers)
        {
            if (!isError && code == 200)
            {
                // The answer is the envelope: the service's own response plus the player models
                // it changed. The parsed callback (cache updates) runs before the plain one.
                var parsed = new ParsedServiceResponse<TR>();
                ThriftCodec.Fill(parsed, data ?? new byte[0]);
                if (_successParsedServiceResponseCallback != null)
                {
                    _successParsedServiceResponseCallback(parsed);
                }

                OnSuccessCallback(parsed.ServiceResponse);
                return;
            }

            var error = (TE)Activator.CreateInstance(typeof(TE));
            // Only a 299 answer carries a Thrift body (the custom error); others carry none we read.
            if (code == ErrorResponse.CustomErrorCode && data != null && data.Length > 0)
            {
                ThriftCodec.Fill(error, data);
            }

            error.Code = code;
            for (var i = 0; i < errorHandlers.Count; i++)
            {
                if (errorHandlers[i].CanHandle(error))
                {
                    errorHandlers[i].Handle(error, this);
                    return;
                }
            }

            OnErrorCallback(error);
        }
    }

    /// <summary>
    /// A request that sends a Thrift struct as its body, encoded as the request is given it: a caller may reuse what it
    /// handed in (a pooled list) before a queued request is sent.
    /// </summary>
    public class Request<TQ, TR, TE> : Request<TR, TE> where TQ : TBase where TR : TBase where TE : ErrorResponse
    {
        private TQ _data;
        private byte[] _body;

        public Request(string servicePath, TQ request, Action<TR> successResponseCallback, Action<TE> errorResponseCallback,
            Action<ParsedServiceResponse<TR>> successParsedServiceResponseCallback)
            : base(servicePath, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback)
        {
            Data = request;
        }

        public TQ Data
        {
            get { return _data; }
            set
            {
                _data = value;
                _body = value == null ? new byte[0] : ThriftCodec.Serialize(value);
            }
        }

        public override byte[] GetRequestBuffer()
        {
            return _body;
        }
    }
}
