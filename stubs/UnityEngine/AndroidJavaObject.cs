// Stand-in for Unity's UnityEngine.AndroidJavaObject: there is no Java VM here; calls are logged and answer default values (Build.VERSION.SDK_INT answers 26).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		public void Call(string methodName, params object[] args)
		{
			Debug.Log("AndroidJavaObject " + className + "." + methodName + " (no Java VM)");
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Call(methodName, args);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			Call(methodName, args);
			return default(ReturnType);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (fieldName == "SDK_INT" && typeof(FieldType) == typeof(int))
				return (FieldType)(object)26;
			return default(FieldType);
		}

		public void Dispose()
		{
		}
	}
}
