// Stand-in for the game's server: an HTTPS server on 127.0.0.1 that decodes the client's binary Thrift requests and answers them from its own state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Executor;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.Model;
using Pepe.Client.Services.Transport.PlayerModel;
using Thrift.Collections;
using Thrift.Protocol;

namespace GameServer
{
    /// <summary>An answer with a custom error (HTTP 299 and a TCustomError body), or with a bare HTTP status.</summary>
    public sealed class ServiceError : Exception
    {
        public readonly int Status;
        public readonly TECustomErrorType Type;

        public ServiceError(TECustomErrorType type, string info) : base(info)
        {
            Status = ErrorResponse.CustomErrorCode;
            Type = type;
        }

        public ServiceError(int status, string info) : base(info)
        {
            Status = status;
        }
    }

    /// <summary>One request being answered: its decoded body, the player whose token it carries, the models it changed.</summary>
    public sealed class Call
    {
        public string Path;
        public TBase Body;
        public string AccessToken;
        public Account Player;
        public Server Server;
        /// <summary>The player models that the call changed, sent back beside the answer.</summary>
        public TListPlayerModelsResponse Modified;
        /// <summary>The shared models (crates) that the call changed, sent back beside the answer.</summary>
        public TListSharedModelsResponse ModifiedShared;
        /// <summary>The player items that the call removed, by id.</summary>
        public List<string> Removed = new List<string>();
        /// <summary>The points that the call gave the player in event leaderboards, by instance id.</summary>
        public Dictionary<string, List<int>> Deltas = new Dictionary<string, List<int>>();

        public T Get<T>() where T : class, new()
        {
            return Body as T ?? new T();
        }

        /// <summary>Sends the player item back among the changed models (once, however often it changes).</summary>
        public void Changed(object playerItem)
        {
            System.Collections.IList list = Models.IsShared(playerItem.GetType())
                ? Models.List(ModifiedShared = ModifiedShared ?? new TListSharedModelsResponse(), playerItem.GetType(), true)
                : Models.List(Modified = Modified ?? new TListPlayerModelsResponse(), playerItem.GetType(), true);
            if (!list.Contains(playerItem)) list.Add(playerItem);
        }

        /// <summary>Removes the player item from the player's models (or shared models), and tells the client so.</summary>
        public void Remove(object playerItem)
        {
            Models.List(Models.IsShared(playerItem.GetType()) ? Player.SharedModels : Player.Models, playerItem.GetType(), true).Remove(playerItem);
            Removed.Add(Models.Id(playerItem));
        }
    }

    /// <summary>
    /// The game server stand-in. Every POST to /&lt;service path&gt; is one of the client library's requests (see
    /// <see cref="ServiceCatalog"/>): its body is decoded with the library's own structs, the handler for the path answers it,
    /// and the answer goes back in the envelope the library reads (<see cref="ParsedServiceResponse{T}"/>), with the
    /// server time in X-Server-Time. A path with no handler is answered 404. GET /cdn/... serves the static content
    /// archives (<see cref="Content"/>). It speaks HTTPS only, with a certificate it makes for 127.0.0.1 at start
    /// (<see cref="Certificate"/>), because the game fetches its static content over https.
    /// </summary>
    public sealed class Server : IDisposable
    {
        private readonly ServiceCatalog _catalog = new ServiceCatalog();
        private readonly Dictionary<string, Func<Call, TBase>> _handlers = new Dictionary<string, Func<Call, TBase>>(StringComparer.Ordinal);
        private readonly HashSet<string> _public = new HashSet<string>(StringComparer.Ordinal);
        private readonly Dictionary<string, Func<byte[], byte[]>> _posts = new Dictionary<string, Func<byte[], byte[]>>(StringComparer.Ordinal);
        private readonly object _lock = new object();
        private readonly TextWriter _log;
        private WebApplication _app;

        public Server(string dataFolder, string stateFile, TextWriter log)
        {
            _log = log ?? TextWriter.Null;
            Content = new Content(dataFolder);
            State = new State(stateFile, Content);
            Certificate = MakeCertificate();
            Handlers.Register(this);
        }

        public Content Content { get; private set; }

        public State State { get; private set; }

        /// <summary>The server's self-signed certificate for 127.0.0.1: a client of this machine trusts it to reach the server.</summary>
        public X509Certificate2 Certificate { get; private set; }

        public int Port { get; private set; }

        /// <summary>The API endpoint, which the game's service configuration points at.</summary>
        public string Endpoint
        {
            get { return "https://127.0.0.1:" + Port; }
        }

        /// <summary>Changes the server's state (a test's change) between two requests, as a request's handler does, not while one runs.</summary>
        public void Change(Action change)
        {
            lock (_lock) change();
        }

        /// <summary>Answers the request class's path; a handler marked public needs no access token.</summary>
        public void Handle<TRequest>(Func<Call, TBase> handler, bool isPublic = false) where TRequest : Request
        {
            string path = _catalog.ByClass(typeof(TRequest)).Path;
            _handlers[path] = handler;
            if (isPublic) _public.Add(path);
        }

        /// <summary>
        /// Answers a POST to the path that is no service request of the library (the maker's analytics, <see cref="Analytics"/>):
        /// the handler makes the answer's bytes from the body's; a <see cref="ServiceError"/> it throws answers its status.
        /// </summary>
        public void HandlePost(string path, Func<byte[], byte[]> handler)
        {
            _posts[path] = handler;
        }

        /// <summary>Listens on 127.0.0.1 at the port (0: a free one; <see cref="Port"/> tells which).</summary>
        public void Start(int port)
        {
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new string[0]);
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(Certificate)));
            _app = builder.Build();
            _app.UseWebSockets();
            _app.Run(Answer);
            _app.StartAsync().GetAwaiter().GetResult();
            string address = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            Port = new Uri(address).Port;
            _log.WriteLine("[GameServer] listening on " + Endpoint);
        }

        public void Dispose()
        {
            if (_app != null)
            {
                _app.StopAsync().GetAwaiter().GetResult();
                _app.DisposeAsync().AsTask().GetAwaiter().GetResult();
                _app = null;
            }
        }

        private async Task Answer(HttpContext context)
        {
            string path = context.Request.Path.Value.TrimStart('/');
            if (context.WebSockets.IsWebSocketRequest && path.StartsWith("pusher/app/", StringComparison.Ordinal))
            {
                await Chat.Serve(this, context);
                return;
            }

            context.Response.Headers["X-Server-Time"] = State.Now().ToString();
            if (HttpMethods.IsGet(context.Request.Method) && path.StartsWith(Content.CdnFolder + "/", StringComparison.Ordinal))
            {
                byte[] archive = Content.Archive(path.Substring(Content.CdnFolder.Length + 1));
                Log("GET " + path + " -> " + (archive != null ? "200" : "404"));
                context.Response.StatusCode = archive != null ? 200 : 404;
                if (archive != null) await context.Response.Body.WriteAsync(archive, 0, archive.Length);
                return;
            }

            var body = new MemoryStream();
            await context.Request.Body.CopyToAsync(body);
            string token = context.Request.Headers[PepeServiceFacade.AccessTokenHeader];
            int status;
            byte[] answer = Answer(path, body.ToArray(), token, out status);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/x-thrift";
            if (answer != null) await context.Response.Body.WriteAsync(answer, 0, answer.Length);
        }

        private byte[] Answer(string path, byte[] body, string token, out int status)
        {
            Func<byte[], byte[]> post;
            if (_posts.TryGetValue(path, out post))
            {
                lock (_lock)
                {
                    try
                    {
                        byte[] answer = post(body);
                        Log("POST " + path + " -> 200");
                        status = 200;
                        return answer;
                    }
                    catch (ServiceError error)
                    {
                        Log("POST " + path + " -> " + error.Status + " " + error.Message);
                        status = error.Status;
                        return null;
                    }
                }
            }

            ServiceCatalog.Entry entry = _catalog.ByPath(path);
            Func<Call, TBase> handler;
            if (entry == null || !_handlers.TryGetValue(path, out handler))
            {
                Log("POST " + path + " -> 404 (not served by the stand-in)");
                status = 404;
                return null;
            }

            lock (_lock)
            {
                var call = new Call { Path = path, AccessToken = token, Server = this };
                try
                {
                    if (entry.Body != null) call.Body = (TBase)ThriftCodec.Deserialize(entry.Body, body);
                    call.Player = State.BySession(token);
                    if (call.Player == null && !_public.Contains(path)) throw new ServiceError(401, "no valid access token");
                    TBase result = handler(call);
                    Content.Complete(result);
                    var envelope = (ParsedServiceResponse)Activator.CreateInstance(typeof(ParsedServiceResponse<>).MakeGenericType(entry.Answer));
                    envelope.GetType().GetProperty("ServiceResponse").SetValue(envelope, result);
                    // The envelope always carries the models (and shared models) the call changed, empty when it changed none.
                    envelope.ModifiedPlayerModels = call.Modified ?? new TListPlayerModelsResponse();
                    envelope.ModifiedSharedModels = call.ModifiedShared ?? new TListSharedModelsResponse();
                    envelope.RemovedItemsIds = new THashSet<string>(call.Removed);
                    envelope.EventLeaderboardsDeltas = call.Deltas;
                    Content.Complete(envelope);
                    State.Save();
                    Log("POST " + path + " -> 200");
                    status = 200;
                    return ThriftCodec.Serialize(envelope);
                }
                catch (ServiceError error)
                {
                    Log("POST " + path + " -> " + error.Status + " " + error.Type + " " + error.Message);
                    status = error.Status;
                    if (error.Status != ErrorResponse.CustomErrorCode) return null;
                    return ThriftCodec.Serialize(new ErrorResponse { customError = new TCustomError { Type = error.Type, Info = error.Message } });
                }
                catch (Exception error)
                {
                    Log("POST " + path + " -> 500 " + error);
                    status = 500;
                    return null;
                }
            }
        }

        private void Log(string line)
        {
            lock (_log)
            {
                _log.WriteLine("[GameServer] " + line);
                _log.Flush();
            }
        }

        private static X509Certificate2 MakeCertificate()
        {
            using (RSA key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=GameServer " + Guid.NewGuid().ToString("N"), key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                names.AddIpAddress(IPAddress.Loopback);
                request.CertificateExtensions.Add(names.Build());
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                using (X509Certificate2 made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
                {
                    return X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
                }
            }
        }
    }
}
