// Stand-in for the engine's Java bridge (UnityEngine.AndroidJavaObject, AndroidJavaClass): a device with nothing behind it;
// each call is recorded and answers default (null), so package queries find no app installed.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// Host side: every call made, as "Class.member(args)".
        public static readonly List<string> Calls = new List<string>();
        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Record("new", args);
        }

        public void Call(string methodName, params object[] args)
        {
            Record(methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            Record(methodName, args);
            return default(ReturnType);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            Record(fieldName, null);
            return default(FieldType);
        }

        void Record(string member, object[] args)
        {
            string call = className + "." + member + (args == null ? "" : "(" + string.Join(", ", args) + ")");
            Calls.Add(call);
            Debug.Log("[android] " + call);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
