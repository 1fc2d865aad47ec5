// Stand-in for java.util (ArrayList, Date) and java.util.concurrent (Executor).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Java.Util
{
    public class ArrayList : Java.Lang.Object, IList
    {
        readonly List<object> items = new List<object>();
        public ArrayList() { }

        public bool Add(Java.Lang.Object item) { items.Add(item); return true; }
        public int Count => items.Count;
        public object this[int index] { get => items[index]; set => items[index] = value; }
        int IList.Add(object value) { items.Add(value); return items.Count - 1; }
        public void Clear() => items.Clear();
        public bool Contains(object value) => items.Contains(value);
        public int IndexOf(object value) => items.IndexOf(value);
        public void Insert(int index, object value) => items.Insert(index, value);
        public void Remove(object value) => items.Remove(value);
        public void RemoveAt(int index) => items.RemoveAt(index);
        public bool IsFixedSize => false;
        public bool IsReadOnly => false;
        public bool IsSynchronized => false;
        public object SyncRoot => items;
        public void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class Date : Java.Lang.Object
    {
        internal Date(DateTime value) { Value = value; }
        internal DateTime Value { get; }
        /// <summary>
        /// Java's Date.toString also prints the time zone and always uses English day and month
        /// names. Here the zone is left out and the names follow the current culture.
        /// </summary>
        public override string ToString() => Value.ToString("ddd MMM dd HH:mm:ss yyyy");
    }
}

namespace Java.Util.Concurrent
{
    public interface IExecutor
    {
        void Execute(Java.Lang.IRunnable command);
    }
}
