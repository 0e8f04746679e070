// Stand-in for the GameSparks SDK core (GS, GSData, GSRequestData, GSObject, GSTypedRequest, GSTypedResponse):
// a plain replacement so the game's scripts run without the GameSparks service.
//
// No service is reachable. GS keeps a connection object in the scene ("GameSparks", kept across scene loads and made
// again when gone) that tries to connect in its first frame and then every 5 s of engine time; each
// attempt without a service raises GS.GameSparksAvailable(false). A request is answered in the next frame; one sent
// while nothing answers gets an error response: {"error":{"error":"timeout"}}.
//
// Test hooks (not part of the SDK):
// - GS.RequestHandler (Func<GSRequestData, GSData>): the service. While it is set, the next connection attempt makes
//   GS available (GameSparksAvailable(true)); every request's data ("@class" = "." + request type, e.g.
//   ".LogEventRequest", plus "eventKey" and all attributes) is handed to it and what it returns becomes the response
//   (a response holding an "error" key has errors; null is answered as a timeout).
// - GS.SetService(handler): sets RequestHandler and makes the connection attempt at once.
// - GS.RaiseMessage(GSData): delivers a message from the service. It is dispatched by its "@class" (".MatchFoundMessage"
//   -> GameSparks.Api.Messages.MatchFoundMessage.Listener); a ".ScriptMessage" with "extCode" X goes to the type
//   ScriptMessage_X when one exists, else to ScriptMessage.Listener.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GameSparks.Api.Messages;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GameSparks.Core
{
    public class GSData
    {
        protected readonly Dictionary<string, object> data;

        public GSData() { data = new Dictionary<string, object>(); }

        public GSData(IDictionary<string, object> values)
        {
            data = values as Dictionary<string, object> ?? new Dictionary<string, object>(values ?? new Dictionary<string, object>());
        }

        internal IDictionary<string, object> BaseData { get { return data; } }

        internal bool ContainsKey(string key) { return data.ContainsKey(key); }

        object Get(string key)
        {
            object v;
            return data.TryGetValue(key, out v) ? v : null;
        }

        static bool IsNumber(object v)
        {
            return v is sbyte || v is byte || v is short || v is ushort || v is int || v is uint || v is long || v is ulong
                || v is float || v is double || v is decimal;
        }

        public string GetString(string key)
        {
            object v = Get(key);
            if (v == null || v is string) return (string)v;
            return IsNumber(v) || v is bool ? Convert.ToString(v, CultureInfo.InvariantCulture) : null;
        }

        double? GetNumber(string key)
        {
            object v = Get(key);
            return IsNumber(v) ? Convert.ToDouble(v, CultureInfo.InvariantCulture) : (double?)null;
        }

        public long? GetLong(string key)
        {
            object v = Get(key);
            if (v is long) return (long)v;
            double? n = GetNumber(key);
            return n.HasValue ? (long)n.Value : (long?)null;
        }

        public int? GetInt(string key)
        {
            long? n = GetLong(key);
            return n.HasValue ? (int)n.Value : (int?)null;
        }

        public bool? GetBoolean(string key)
        {
            object v = Get(key);
            return v is bool ? (bool)v : (bool?)null;
        }

        public GSData GetGSData(string key) { return AsGSData(Get(key)); }

        public List<GSData> GetGSDataList(string key)
        {
            IEnumerable list = AsList(Get(key));
            return list == null ? null : list.Cast<object>().Select(AsGSData).ToList();
        }

        public List<string> GetStringList(string key)
        {
            IEnumerable list = AsList(Get(key));
            return list == null ? null : list.Cast<object>().Select(o => o == null ? null : Convert.ToString(o, CultureInfo.InvariantCulture)).ToList();
        }

        static IEnumerable AsList(object v)
        {
            return v is string || v is GSData || v is IDictionary ? null : v as IEnumerable;
        }

        internal static GSData AsGSData(object v)
        {
            if (v is GSData) return (GSData)v;
            IDictionary<string, object> d = v as IDictionary<string, object>;
            return d == null ? null : new GSData(d);
        }
    }

    public class GSRequestData : GSData
    {
        public GSRequestData() { }
        public GSRequestData(IDictionary<string, object> values) : base(values) { }

        public GSRequestData AddString(string key, string value) { data[key] = value; return this; }
        public GSRequestData AddNumber(string key, long value) { data[key] = value; return this; }
        public GSRequestData AddNumber(string key, double value) { data[key] = value; return this; }
        public GSRequestData AddObject(string key, GSData value) { data[key] = value; return this; }
    }

    public class GSObject : GSRequestData
    {
        public GSObject() { }
        public GSObject(IDictionary<string, object> values) : base(values) { }
    }

    public class GSTypedResponse
    {
        protected readonly GSData response;

        public GSTypedResponse(GSData data) { response = data ?? new GSData(); }

        public bool HasErrors { get { return response.ContainsKey("error"); } }
        public GSData ScriptData { get { return response.GetGSData("scriptData"); } }
    }

    public abstract class GSTypedRequest<TRequest, TResponse> where TResponse : GSTypedResponse
    {
        protected GSRequestData request = new GSRequestData();

        protected GSTypedRequest(string requestType) { request.AddString("@class", "." + requestType); }

        // The answer as a TResponse; a generated request builds its own.
        protected virtual GSTypedResponse BuildResponse(GSObject response) { return (GSTypedResponse)Activator.CreateInstance(typeof(TResponse), response); }

        // The callback gets the response whether it holds errors or not.
        public void Send(Action<TResponse> callback) { Send(callback, callback); }

        public void Send(Action<TResponse> successCallback, Action<TResponse> errorCallback)
        {
            TResponse resp = (TResponse)BuildResponse(GS.Answer(request));
            // As from the service, the answer arrives in a later frame.
            GS.GSPlatform.ExecuteOnMainThread(() =>
            {
                if (resp.HasErrors) { if (errorCallback != null) errorCallback(resp); }
                else if (successCallback != null) successCallback(resp);
            });
        }
    }

    public class GSPlatform
    {
        readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();

        // Runs the action in the next frame on the engine's thread, from whatever thread it was handed over.
        public void ExecuteOnMainThread(Action action) { pending.Enqueue(action); }

        // Runs what was handed over before this frame; what those actions hand over waits for the next one.
        internal void RunPending()
        {
            Action a;
            for (int n = pending.Count; n > 0 && pending.TryDequeue(out a); n--) a();
        }

        internal void Clear() { pending.Clear(); }
    }

    // The SDK's connection object in the scene: drives the connection attempts and the main-thread queue each frame.
    class GSConnection : MonoBehaviour
    {
        void Update() { GS.Tick(); }
    }

    public static class GS
    {
        static Action<bool> availableHandlers;

        public static event Action<bool> GameSparksAvailable
        {
            add { Connection(); availableHandlers += value; }
            remove { availableHandlers -= value; }
        }

        static bool Available { get; set; }
        public static GSPlatform GSPlatform { get; } = new GSPlatform();

        // Seconds between connection attempts while no service answers.
        const float RetrySeconds = 5f;

        // Test hook: the service (see the file header).
        public static Func<GSRequestData, GSData> RequestHandler;

        static bool stopped;
        static GSConnection connection;
        static float nextAttempt;

        static GS() { Connection(); }

        // (Re)creates the connection object when there is none (first use, or after the scene host was reset).
        static void Connection()
        {
            if (connection != null) return;
            GSPlatform.Clear();
            GameObject go = new GameObject("GameSparks");
            Object.DontDestroyOnLoad(go);
            connection = go.AddComponent<GSConnection>();
            nextAttempt = Time.time;
        }

        internal static void Tick()
        {
            GSPlatform.RunPending();
            if (Time.time < nextAttempt) return;
            nextAttempt = Time.time + RetrySeconds;
            Attempt();
        }

        static void Attempt()
        {
            if (stopped) return;
            bool up = RequestHandler != null;
            if (up && Available) return;
            Available = up;
            if (availableHandlers != null) availableHandlers(up);
        }

        // Test hook: sets the service and tries to connect at once.
        public static void SetService(Func<GSRequestData, GSData> handler)
        {
            Connection();
            RequestHandler = handler;
            Attempt();
        }

        public static void Disconnect()
        {
            stopped = true;
            if (!Available) return;
            Available = false;
            if (availableHandlers != null) availableHandlers(false);
        }

        public static void Reconnect()
        {
            Connection();
            stopped = false;
            Attempt();
        }

        // Drops the session and connects again.
        public static void Reset()
        {
            Disconnect();
            Reconnect();
        }

        internal static GSObject Answer(GSRequestData req)
        {
            Connection();
            GSData answer = Available && RequestHandler != null ? RequestHandler(req) : null;
            if (answer == null)
                answer = new GSRequestData().AddObject("error", new GSRequestData().AddString("error", "timeout"));
            return new GSObject(answer.BaseData);
        }

        // Test hook: a message from the service (see the file header).
        public static void RaiseMessage(GSData message)
        {
            string cls = (message.GetString("@class") ?? "").TrimStart('.');
            Type t = null;
            if (cls == "ScriptMessage" && message.GetString("extCode") != null) t = MessageType("ScriptMessage_" + message.GetString("extCode"));
            if (t == null) t = MessageType(cls);
            if (t == null) return;
            ((GSMessage)Activator.CreateInstance(t, message)).NotifyListeners();
        }

        static Type MessageType(string name)
        {
            foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = asm.GetType("GameSparks.Api.Messages." + name);
                if (t != null && typeof(GSMessage).IsAssignableFrom(t) && !t.IsAbstract) return t;
            }
            return null;
        }
    }
}
