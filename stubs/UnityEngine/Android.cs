// Stand-in for the Unity engine: the Java bridge (AndroidJavaObject, AndroidJavaClass), answered by handlers that a host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Answers a call or a field read ("get:" + field) of a Java class or object.</summary>
    public delegate object AndroidJavaHandler(string member, object[] args);

    /// <summary>Run by the host when the activity's runOnUiThread is called.</summary>
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject
    {
        static readonly Dictionary<string, AndroidJavaHandler> classes = new Dictionary<string, AndroidJavaHandler>();
        readonly AndroidJavaHandler handler;
        readonly string className;

        internal AndroidJavaObject(AndroidJavaHandler handler, string className) { this.handler = handler; this.className = className; }

        public static void RegisterClass(string className, AndroidJavaHandler handler) { lock (classes) classes[className] = handler; }
        public static AndroidJavaObject FromHandler(AndroidJavaHandler handler) => new AndroidJavaObject(handler, null);

        /// <summary>The handler of this object, or of its class as registered now; an unknown class gives a warning and no answer.</summary>
        internal object Send(string member, object[] args)
        {
            AndroidJavaHandler h = handler;
            if (h == null && className != null) lock (classes) classes.TryGetValue(className, out h);
            if (h == null)
            {
                Console.Error.WriteLine("Warning: AndroidJavaClass " + className + " is not available (no host registered it); " + member + " ignored");
                return null;
            }
            return h(member, args ?? new object[0]);
        }

        internal static T As<T>(object value)
        {
            if (value is T t) return t;
            if (value == null) return default;
            return (T)Convert.ChangeType(value, typeof(T));
        }

        public void Call(string methodName, params object[] args) => Send(methodName, args);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(null, className) { }

        public void CallStatic(string methodName, params object[] args) => Send(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => As<T>(Send(methodName, args));
        public T GetStatic<T>(string fieldName) => As<T>(Send("get:" + fieldName, new object[0]));
    }
}
