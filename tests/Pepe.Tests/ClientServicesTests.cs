/*
 * Exercises the client request layer end to end against an HttpListener on a loopback port. Each
 * test arms AnswerNext to take exactly one request on a background task, sends a request through
 * the platform facade, then pumps the engine loop until a success or error callback fires. Only
 * then does it await the captured exchange and inspect what went over the wire. The constructor
 * resets the engine loop, picks a free port and points the facade at it, so every test starts with
 * a fresh listener and endpoint; Dispose closes the listener and resets the loop again. The codec
 * test needs no server and checks a serialize and deserialize round trip alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Branevia.Pepe.Core.PepePlatform.Executor;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Handler;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Common.Setup.Model;
using Pepe.Client.Services.Service.Alliance;
using Pepe.Client.Services.Service.PlayerProfile;
using Pepe.Client.Services.Transport.Alliance;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Game.Item;
using Pepe.Client.Services.Transport.Data.Game.Item.Character;
using Pepe.Client.Services.Transport.Data.Player.Item.Character;
using Pepe.Client.Services.Transport.PlayerModel;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.PlayerProfileRequest;
using Pepe.Client.Services.Transport.PlayerProfileResponse;
using Thrift.Collections;
using Thrift.Protocol;
using UnityEngine;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>
    /// The game's client library against a loopback HTTP server: requests go out as binary Thrift
    /// through the executors the game configures, answers come back to the callbacks and handlers.
    /// </summary>
    [Collection("Engine")]
    public class ClientServicesTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own listener on its own
        /// port.
        /// </summary>
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Base URL without a trailing slash; the listener prefix below adds the slash, which
        /// HttpListener prefixes require.
        /// </summary>
        private readonly string _endpoint;

        public ClientServicesTests()
        {
            EngineLoop.Reset();
            // Binding to port 0 lets the operating system pick a free port. The probe is stopped
            // at once so that the HttpListener can take the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _endpoint = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(_endpoint + "/");
            _listener.Start();

            // The facade sends every request to this endpoint through executors from this factory,
            // which is set to the UnityWebRequest type.
            PepePlatformFacade.Instance().Setup(new PlatformSetup(_endpoint,
                new UnityRequestExecutorFactory(UnityRequestExecutorFactory.ExecutorType.UnityWebRequestExecutor)));
            PepePlatformFacade.Instance().RequestQueueMode = ERequestQueueMode.SequentialExecution;
        }

        public void Dispose()
        {
            _listener.Close();
            EngineLoop.Reset();
        }

        /// <summary>
        /// What the server saw for one request, kept so the test can assert on it after the client
        /// callback has run.
        /// </summary>
        private class Exchange
        {
            public string Path;
            public string ContentType;
            public byte[] Body;
        }

        /// <summary>Answers the next request with the given status and binary Thrift body.</summary>
        private Task<Exchange> AnswerNext(int status, TBase answer)
        {
            // GetContext blocks until a request arrives, so it runs on a pool thread while the
            // test thread drives the engine loop. Only one request is answered; a second request
            // would find nothing serving it.
            return Task.Run(() =>
            {
                var context = _listener.GetContext();
                // The whole request body is read before any response is written.
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                var exchange = new Exchange
                {
                    Path = context.Request.Url.AbsolutePath,
                    ContentType = context.Request.ContentType,
                    Body = body.ToArray()
                };
                // The answer is encoded with the same codec the tests use to decode the request
                // body, so both directions share one wire format.
                var bytes = ThriftCodec.Serialize(answer);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/x-thrift";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                // Closing the response ends it, which lets the client's executor finish the
                // request.
                context.Response.Close();
                return exchange;
            });
        }

        [Fact]
        public async Task RequestGoesOutAsThriftAndItsAnswerReachesTheSuccessCallback()
        {
            // The reply is wrapped in ParsedServiceResponse; the success callback receives the
            // inner TPlayerProfileResponse, so the client unwraps this envelope.
            var server = AnswerNext(200, new ParsedServiceResponse<TPlayerProfileResponse>
            {
                ServiceResponse = new TPlayerProfileResponse { PlayerProfile = new TPlayerProfile { Name = "Pepe", Level = 7 } }
            });
            TPlayerProfileResponse response = null;
            ErrorResponse error = null;

            PepePlatformFacade.Instance().MakeRequest(new GetPlayerProfile(
                new TPlayerProfileRequest { PlayerIdentifier = "player-1" }, r => response = r, e => error = e));

            // The callbacks only fire while the engine loop is pumped, not while the server task
            // is awaited. Waiting for either variable lets a wrong error stop the wait early, and
            // the next assert then reports it.
            Assert.True(EngineLoop.RunUntil(() => response != null || error != null, 10));
            Assert.Null(error);
            // Awaited only after the callback, when the request has surely been received and
            // answered.
            var exchange = await server;
            // The request path is made of the service name and the method name.
            Assert.Equal("/PlayerProfile/GetPlayerProfile", exchange.Path);
            Assert.Equal("application/x-thrift", exchange.ContentType);
            Assert.Equal("player-1", ThriftCodec.Deserialize<TPlayerProfileRequest>(exchange.Body).PlayerIdentifier);
            Assert.Equal("Pepe", response.PlayerProfile.Name);
            Assert.Equal(7, response.PlayerProfile.Level);
        }

        /// <summary>
        /// A handler that claims only errors with code 299 and the ALLIANCE_IS_FULL custom type. It
        /// records the error and passes it on to the request's own error callback, so the test can
        /// check that both saw the same object.
        /// </summary>
        private class AllianceFullHandler : IErrorHandler
        {
            public ErrorResponse Handled;

            public bool CanHandle(ErrorResponse error)
            {
                // Both conditions must hold; any other code or custom type is left to other
                // handlers.
                return error.Code == 299 && error.customError.Type == TECustomErrorType.ALLIANCE_IS_FULL;
            }

            public void Handle<TR, TE>(ErrorResponse error, Request<TR, TE> request) where TR : TBase where TE : ErrorResponse
            {
                Handled = error;
                // Handle is generic over the request's response and error types, so the error is
                // cast to TE before it goes to the request's callback.
                request.OnErrorCallback((TE)error);
            }
        }

        [Fact]
        public async Task ErrorAnswerReachesTheRegisteredHandlerAndTheErrorCallback()
        {
            var handler = new AllianceFullHandler();
            // Registered on the facade singleton before the request is made, so it is in place
            // when the answer is decoded.
            PepePlatformFacade.Instance().RegisterErrorHandler(handler);
            var server = AnswerNext(299, new ErrorResponse
            {
                customError = new TCustomError { Type = TECustomErrorType.ALLIANCE_IS_FULL, Info = "full" }
            });
            ErrorResponse error = null;
            var succeeded = false;

            PepePlatformFacade.Instance().MakeRequest(new JoinAlliance(new TJoinAllianceRequest { AllianceId = "alliance-1" },
                r => succeeded = true, e => error = e));

            // Either outcome ends the wait, so a wrongly successful answer shows up in the asserts
            // below rather than as a timeout.
            Assert.True(EngineLoop.RunUntil(() => error != null || succeeded, 10));
            Assert.Equal("alliance-1", ThriftCodec.Deserialize<TJoinAllianceRequest>((await server).Body).AllianceId);
            // Assert.Same proves that the handler got the very instance that reached the error
            // callback, not a copy.
            Assert.Same(error, handler.Handled);
            Assert.Equal(299, error.Code);
            Assert.Equal(TECustomErrorType.ALLIANCE_IS_FULL, error.customError.Type);
            Assert.Equal("full", error.customError.Info);
        }

        /// <summary>
        /// The shared reader/writer keeps what the inventory and the game items read: maps keyed
        /// by enums, lists of structs, sets, nested structs, enums and small integers.
        /// </summary>
        [Fact]
        public void ThriftCodecKeepsCollectionsEnumsAndNestedStructs()
        {
            // The envelope is filled with one field of each kind the game reads: nested structs,
            // an enum-keyed map, lists, a set and a map of lists.
            var sent = new ParsedServiceResponse<TCharacter>
            {
                ServiceResponse = new TCharacter
                {
                    Id = "char-1",
                    Rarity = TEItemRarityQualifier.RARE,
                    RequiredPlayerLevel = 12,
                    IsUncollectable = true,
                    AssetsMap = new Dictionary<TEAssetType, string> { { TEAssetType.Icon, "icon.png" } },
                    RelatedRegionList = new List<string> { "north", "south" }
                },
                ModifiedPlayerModels = new TListPlayerModelsResponse
                {
                    PlayerCharacterListResponse = new TListPlayerCharacterResponse
                    {
                        PlayerCharacterList = new List<TPlayerCharacter> { new TPlayerCharacter { Id = "pc-1", Level = 3 } }
                    }
                },
                RemovedItemsIds = new THashSet<string> { "gone-1" },
                EventLeaderboardsDeltas = new Dictionary<string, List<int>> { { "event-1", new List<int> { 5, 7 } } }
            };

            // A pure round trip with no network: serialized to bytes and decoded back into the
            // same generic type.
            var received = ThriftCodec.Deserialize<ParsedServiceResponse<TCharacter>>(ThriftCodec.Serialize(sent));

            Assert.Equal("char-1", received.ServiceResponse.Id);
            Assert.Equal(TEItemRarityQualifier.RARE, received.ServiceResponse.Rarity);
            // RequiredPlayerLevel is a short, so the expected value is cast to short; otherwise
            // Assert.Equal would compare a short with an int.
            Assert.Equal((short)12, received.ServiceResponse.RequiredPlayerLevel);
            Assert.True(received.ServiceResponse.IsUncollectable);
            Assert.Equal("icon.png", received.ServiceResponse.AssetsMap[TEAssetType.Icon]);
            Assert.Equal(new List<string> { "north", "south" }, received.ServiceResponse.RelatedRegionList);
            Assert.Equal(3, received.ModifiedPlayerModels.PlayerCharacterListResponse.PlayerCharacterList[0].Level);
            Assert.Contains("gone-1", received.RemovedItemsIds);
            Assert.Equal(new List<int> { 5, 7 }, received.EventLeaderboardsDeltas["event-1"]);
        }
    }
}
