/*
 * Carries a data-contract page of results: the total count, the page index, the items per page and
 * the result payload, each serialized as a data member.
 */
using System.Runtime.Serialization;

namespace WorkStation.Frameworks.Core.CommonDataContract.Wcf
{
    [DataContract]
    public class PageResult<TResult> where TResult : class
    {
        [DataMember]
        public int Total { get; set; }

        [DataMember]
        public int PageIndex { get; set; }

        [DataMember]
        public int PageItemCount { get; set; }

        [DataMember]
        public TResult Result { get; set; }
    }
}
