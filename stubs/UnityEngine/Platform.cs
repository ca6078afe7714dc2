// Stand-in for the Unity engine (UnityEngine.dll): coroutines, WWW and the Android bridge. WWW
// reaches no network: the servers that stubs/ stand in for answer it in process, and any other
// host can't be resolved. AndroidJavaClass calls the C# class of the Java class's full name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
    }

    public class WWWForm
    {
        internal readonly Dictionary<string, byte[]> fields = new Dictionary<string, byte[]>();

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            fields[fieldName] = contents;
        }
    }

    public class WWW : IDisposable
    {
        /// <summary>
        /// The in-process servers: each answers the urls it serves and returns true for them.
        /// </summary>
        internal static readonly List<Func<WWW, WWWForm, bool>> servers = new List<Func<WWW, WWWForm, bool>>();

        private readonly string m_Url;
        private byte[] m_Bytes;
        private string m_Error;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            m_Url = url;
            foreach (Func<WWW, WWWForm, bool> server in servers)
            {
                if (server(this, form))
                    return;
            }
            m_Error = "Could not resolve host: " + url;
        }

        internal void answer(byte[] bytes) { m_Bytes = bytes; }
        internal void answer(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }

        public string url { get { return m_Url; } }
        public bool isDone { get { return true; } }
        public string error { get { return m_Error; } }
        public string text { get { return m_Bytes == null ? string.Empty : Encoding.UTF8.GetString(m_Bytes); } }
        public Texture2D texture { get { return Texture2D.decode(m_Bytes); } }

        /// <summary>
        /// Releases the downloaded data; the request's results are empty afterwards.
        /// </summary>
        public void Dispose() { m_Bytes = null; }
    }

    /// <summary>
    /// A missing class throws on construction and a missing method on the call, as on a device
    /// without the plugin.
    /// </summary>
    public class AndroidJavaClass
    {
        private readonly Type m_Class;

        public AndroidJavaClass(string className)
        {
            m_Class = typeof(AndroidJavaClass).Assembly.GetType(className);
            if (m_Class == null)
                throw new Exception("java.lang.ClassNotFoundException: " + className);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            call(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return (T)call(methodName, args);
        }

        private object call(string methodName, object[] args)
        {
            MethodInfo method = m_Class.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
            if (method == null)
                throw new Exception("java.lang.NoSuchMethodError: no static method " + methodName + " in " + m_Class.FullName);
            try
            {
                return method.Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }
}
