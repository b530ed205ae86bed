/*
 * Defines the empty request message that asks a peer for its software version.
 */
using System;
using System.Runtime.Serialization;

namespace PipeServers.Objects.Requests
{
    [Serializable]
    [DataContract]
    public class GetSoftVersion
    {
    }
}
