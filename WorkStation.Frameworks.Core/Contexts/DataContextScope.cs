/*
 * Swaps DataContext.Current for the lifetime of a using block and puts the earlier value back on
 * Dispose. Scopes on one thread must be disposed in reverse order of creation, because each
 * restores exactly the context it saw when it was created.
 */
using System;
using System.Threading;

namespace WorkStation.Frameworks.Core.Contexts
{
    public class DataContextScope : IDisposable
    {
        #region Fields

        /// <summary>
        /// The field initializer captures this before the constructor body changes Current.
        /// </summary>
        private DataContext _originalContext = DataContext.Current;

        #endregion

        #region Constructors

        public DataContextScope(DataContextOption contextOption=DataContextOption.Required)
        {
            switch (contextOption)
            {
                // Required keeps an existing context, so nested Required scopes share one bag.
                case DataContextOption.Required:
                    // Create a new context only if no context is current on the current thread
                    DataContext.Current = _originalContext ?? new DataContext();
                    break;

                case DataContextOption.RequiresNew:
                    // always create a new context
                    DataContext.Current = new DataContext();
                    break;
                case DataContextOption.Suppress:
                    // Switches off the ambient context.
                    DataContext.Current = null;
                    break;
            }
        }

        public DataContextScope(MirrorContext mirrorContext)
        {
            // Forces the mirror onto a thread other than the one that cloned it; on a new thread
            // Current starts as null, and Dispose restores that null.
            if(mirrorContext.OriginalThread==Thread.CurrentThread)
            {
                throw new InvalidOperationException("The DependentContextScope cannot be created in the thread in which the DependentContext is created.");
            }

            DataContext.Current = mirrorContext;
        }

        #endregion

        #region IDisposable members

        public void Dispose()
        {
            // Restores the original context
            DataContext.Current = _originalContext;
        }

        #endregion        
    }
}
