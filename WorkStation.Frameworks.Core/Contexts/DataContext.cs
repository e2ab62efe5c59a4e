/*
 * Holds an ambient bag of values per thread. Current is thread-static and is set through
 * DataContextScope, and MirrorContext copies the bag for use on another thread.
 */
using System;
using System.Collections.Generic;

namespace WorkStation.Frameworks.Core.Contexts
{
    [Serializable]
    public class DataContext
    {
        #region ThreadStatic Properties

        [ThreadStatic]
        private static DataContext _current;
        public static DataContext Current
        {
            // Null on any thread where no scope has set it.
            get { return _current; }
            internal set { _current = value; }
        }

        #endregion

        #region Properties

        public IDictionary<string,object> Items { get; internal set; }

        #endregion
        #region Constructors

        internal DataContext()
        {
            this.Items = new Dictionary<string, object>();
        }

        #endregion

        

        #region Public Methods

        public MirrorContext DepedentClone()
        { 
            return new MirrorContext(this);
        }

        public T GetValue<T>(string key,T defaultValue= default(T))
        {
            object value;
            if(this.Items.TryGetValue(key,out value))
            {
                // Uses a direct cast: a stored value of another type throws InvalidCastException,
                // and a stored null read with a value-type T throws NullReferenceException.
                return (T)value;
            }
            return defaultValue;
        }

        public void SetValue(string key,object value)
        {
            this.Items[key] = value;
        }

        #endregion    
    }
}
