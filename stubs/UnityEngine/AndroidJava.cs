// Stand-in for Unity's AndroidJavaClass/AndroidJavaObject: Unity reaches Java over JNI; here the Java class is a C# class
// found by its full Java name, and its methods are called by name and arity through reflection.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject {
		readonly object target;
		readonly Type type;

		internal AndroidJavaObject(object target, Type type)
		{
			this.target = target;
			this.type = type;
		}

		public T GetStatic<T>(string fieldName)
		{
			return Wrap<T>(type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static).GetValue(null));
		}

		public void Call(string methodName, params object[] args)
		{
			Invoke(methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Wrap<T>(Invoke(methodName, args));
		}

		object Invoke(string methodName, object[] args)
		{
			MethodInfo method = GameObject.FindMethod(type, methodName, args.Length);
			if (method == null)
				throw new MissingMethodException(type.FullName, methodName);
			return method.Invoke(target, args);
		}

		//Java物件以AndroidJavaObject包裝
		static T Wrap<T>(object value)
		{
			if (typeof(T) == typeof(AndroidJavaObject) && value != null)
				return (T)(object)new AndroidJavaObject(value, value.GetType());
			return (T)value;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(null, FindClass(className))
		{
		}

		static Type FindClass(string className)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(className);
				if (type != null)
					return type;
			}
			throw new TypeLoadException(className);
		}
	}
}
