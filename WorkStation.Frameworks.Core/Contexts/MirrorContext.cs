/*
 * Snapshot of a DataContext for use on another thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace WorkStation.Frameworks.Core.Contexts
{
    [Serializable]
    public class MirrorContext : DataContext
    {
        public Thread OriginalThread { get; private set; }
        public MirrorContext(DataContext context)
        {
            this.OriginalThread = Thread.CurrentThread;
            // Copies the entries, not the values: entries added later on either side are not seen
            // by the other, but mutable values stay shared.
            this.Items = new Dictionary<string, object>(context.Items);
        }
    

    }
}
