// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Bundle.V1.TestContent
{
    /// <summary>
    /// Bundle and content descriptors, each pairing a local path with an integrity check string; a
    /// bundle also carries a remote path, a long Size and a list of flags.
    /// </summary>
    public class TBundleData : ThriftStruct
    {
        [ThriftField(1)] public List<string> Flags { get; set; }
        [ThriftField(2)] public string IntegrityCheck { get; set; }
        [ThriftField(3)] public string LocalPath { get; set; }
        [ThriftField(4)] public string RemotePath { get; set; }
        [ThriftField(5)] public long Size { get; set; }
    }

    /// <summary>
    /// It has no remote path, size or flags.
    /// </summary>
    public class TContentData : ThriftStruct
    {
        [ThriftField(1)] public string IntegrityCheck { get; set; }
        [ThriftField(2)] public string LocalPath { get; set; }
    }
}
