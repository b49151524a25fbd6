// Stand-in for UnityScript's runtime library (not its code): the members the scripts call.
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
	// UnityScript's growable untyped array
	public class Array : IEnumerable
	{
		List<object> items = new List<object>();
		public Array(params object[] values) { items.AddRange(values); }
		public int length => items.Count;
		public object this[int index] { get { return items[index]; } set { items[index] = value; } }
		public void Push(object value) { items.Add(value); }
		public object Pop() { object v = items[items.Count - 1]; items.RemoveAt(items.Count - 1); return v; }
		public object Shift() { object v = items[0]; items.RemoveAt(0); return v; }
		public void RemoveAt(int index) { items.RemoveAt(index); }
		public void Clear() { items.Clear(); }
		public IEnumerator GetEnumerator() => items.GetEnumerator();
		public System.Array ToBuiltin(System.Type type)
		{
			System.Array a = System.Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
			return a;
		}
		public static explicit operator Array(System.Array values)
		{
			var a = new Array();
			foreach (object v in values) a.Push(v);
			return a;
		}
	}
}
