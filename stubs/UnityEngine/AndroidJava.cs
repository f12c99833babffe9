// Stand-in for the Unity engine's Java bridge (AndroidJavaObject/AndroidJavaClass; UnityEngine API): reflection on the C# stand-ins registered by Java class name.
using System;
using System.Globalization;
using System.Reflection;
using UnityHost;

namespace UnityEngine {
	/// <summary>Calls match name and argument count: a public instance method, else a public static one. Unknown names throw.</summary>
	public class AndroidJavaObject : IDisposable {
		readonly Type type;
		readonly object obj;

		public AndroidJavaObject(string className, params object[] args) {
			type = Engine.JavaType(className);
			obj = Activator.CreateInstance(type, args);
		}
		internal AndroidJavaObject(Type type, object obj) { this.type = type; this.obj = obj; }

		public void Call(string methodName, params object[] args) { Invoke(methodName, args, false); }
		public T Call<T>(string methodName, params object[] args) { return To<T>(Invoke(methodName, args, false)); }
		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args, true); }
		public T CallStatic<T>(string methodName, params object[] args) { return To<T>(Invoke(methodName, args, true)); }
		public T GetStatic<T>(string fieldName) {
			FieldInfo f = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
			PropertyInfo p = f == null ? type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Static) : null;
			if (f == null && p == null) throw new Exception("java.lang.NoSuchFieldError: " + type.Name + "." + fieldName);
			return To<T>(f != null ? f.GetValue(null) : p.GetValue(null));
		}
		public void Dispose() { }

		object Invoke(string name, object[] args, bool statics) {
			args = args ?? new object[0];
			MethodInfo m = null;
			if (!statics && obj != null) m = Find(name, args.Length, BindingFlags.Instance);
			m = m ?? Find(name, args.Length, BindingFlags.Static);
			if (m == null) throw new Exception("java.lang.NoSuchMethodError: " + type.Name + "." + name);
			return m.Invoke(m.IsStatic ? null : obj, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
		MethodInfo Find(string name, int count, BindingFlags kind) {
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | kind))
				if (m.Name == name && m.GetParameters().Length == count) return m;
			return null;
		}
		static T To<T>(object r) {
			if (r == null) return default(T);
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)(r as AndroidJavaObject ?? new AndroidJavaObject(r.GetType(), r));
			if (r is T t) return t;
			return (T)Convert.ChangeType(r, typeof(T), CultureInfo.InvariantCulture);
		}
	}

	/// <summary>Binds the statics of the registered stand-in type.</summary>
	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(Engine.JavaType(className), null) { }
	}
}
