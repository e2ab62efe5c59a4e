/*
 * Serializable container for a paged result, holding the item list, the page size and the total
 * record count for both binary and data-contract serialization.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System;

namespace WorkStation.Frameworks.Core
{
    /// <summary>
    /// 分页类
    /// </summary>
    /// <typeparam name="T">数据类型</typeparam>
    [Serializable]
    [DataContract]
    public sealed class PagedList<T>
    {
        /// <summary>
        /// 数据集
        /// </summary>
        [DataMember]
        public List<T> ContentList { get; set; }
        /// <summary>
        /// 每页显示大小
        /// </summary>
        [DataMember]
        public int PageSize { get; set; }
        /// <summary>
        /// 总记录数
        /// </summary>
        [DataMember]
        public int TotalCount { get; set; }

        public PagedList()
        {
            ContentList = new List<T>();
        }

        public PagedList(List<T> contents, int recordCount, int pageSize)
            : this()
        {
            // A null contents argument becomes an empty list, so ContentList is never null after
            // construction; TotalCount and PageSize are stored without checks.
            this.ContentList = contents ?? new List<T>();
            this.TotalCount = recordCount;
            this.PageSize = pageSize;
        }
    }
}
