/*
 * Defines the reply message, carrying the software version as one serialized string.
 */
using System;
using System.Runtime.Serialization;

namespace PipeServers.Objects.Responses
{
    [Serializable]
    [DataContract]
    public class SoftVersion
    {
        [DataMember]
        public string Version { get; set; }
    }
}
