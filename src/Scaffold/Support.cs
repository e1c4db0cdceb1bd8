// SCAFFOLD: placeholder shapes from the design skeleton; to be replaced by real classes, one per file.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
namespace SOLNOTEC.Support
{
    public class SendStatus
    {
        public void Set(string answer) { }
        public void Set(int statusCode) { }
        public void SetNoAnswerReason(string reason) { }
        public int StatusCode() { throw null; }
        public bool Success() { throw null; }
        public bool Unanswered() { throw null; }
        public string StringValue() { throw null; }
        public string NoAnswerReason() { throw null; }
    }

    public class SOLNOTECHttp : IDisposable
    {
        public SOLNOTECHttp(bool first, bool second) { }
        public Action<string> onConsole;
        public Action<string, Exception> onException;
        public bool Answered { get { throw null; } }
        public int Status { get { throw null; } }
        public bool Succeeded { get { throw null; } }
        public string NoAnswerReason { get { throw null; } }
        public static string form(string[] namesAndValues) { throw null; }
        public void Link(string baseAddress, int timeoutSeconds, string third) { }
        public void AddDefaultHeader(string name, string value) { }
        public void AddBearerAuthentication(string token) { }
        public string sendString(string method, string path, string body, Dictionary<string, string> headers, string fifth) { throw null; }
        public string postString(string path, string body, Dictionary<string, string> headers, string fourth) { throw null; }
        public bool openStream(string url, Action<string, string, string> onEvent, Action<string> onDone, int silentSeconds, Dictionary<string, string> fifth) { throw null; }
        public void closeStream() { }
        public void Dispose() { }
    }

    public class PCQueue<T>
    {
        public PCQueue(string name, ThreadPriority priority, int capacity) { }
        public Action<T> onDequeued;
        public Action<string, Exception> onException;
        public bool TryEnqueue(T item) { throw null; }
        public void Stop(bool third) { }
    }

    public class SOLNOTECTimer
    {
        public delegate void onElapsed();
        public SOLNOTECTimer(onElapsed callback, int seconds, bool repeat, bool fourth) { }
        public void Dispose() { }
    }

    public class SOLNOTECLogger
    {
        public Action<string> displayMessage;
        public void Start() { }
        public void Stop() { }
        public void Log(string message) { }
    }

    public class SOLNOTECFileFlag
    {
        public SOLNOTECFileFlag(string folder, string name) { }
        public Action<string, Exception> onException;
        public Action<bool> onChanged;
        public bool isSet { get { throw null; } }
        public void Start() { }
        public void Dispose() { }
    }

    public class SOLNOTECPolling
    {
        public bool lowPriority { get; set; }
        public Action<string, Exception> onException;
        public Action onTimedout;
        public void Start(int seconds) { }
        public void Dispose() { }
    }
}

