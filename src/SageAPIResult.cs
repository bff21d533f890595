using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Sage50Helper
{
    /// <summary>
    /// What every operation returns: Message holds the reason when Success is false, Records what a
    /// Get read.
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
