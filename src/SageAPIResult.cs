using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Sage50Helper
{
    /// <summary>
    /// Message is the reason a call failed; Records is what a Get read.
    /// </summary>
    [DataContract]
    public class SageAPIResult
    {
        [DataMember]
        public bool Success { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public List<Dictionary<string, string>> Records { get; set; }
    }
}
