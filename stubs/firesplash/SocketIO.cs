// Stand-in for the Firesplash socket.io asset (a paid Unity asset): hands on to the NuGet package
// SocketIOClient. Handlers run on the frame loop; the URL goes through PLATFORM_URL.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using SocketIOClient;
using UnityEngine;

namespace Firesplash.GameDevAssets.SocketIO
{
    public class SocketIOCommunicator : MonoBehaviour
    {
        SocketIOInstance _instance;
        public SocketIOInstance Instance => _instance ??= new SocketIOInstance();
        void OnDestroy() => _instance?.Close();
    }

    public class SocketIOInstance
    {
        readonly Dictionary<string, List<Action<string>>> _handlers = new();
        readonly SynchronizationContext _loop = SynchronizationContext.Current;
        SocketIOClient.SocketIO _client;

        public void On(string eventName, Action<string> handler)
        {
            if (!_handlers.TryGetValue(eventName, out var handlers)) _handlers[eventName] = handlers = new();
            handlers.Add(handler);
        }

        public void Connect(string targetAddress, bool enableReconnect)
        {
            if (_client != null) return;
            _client = new SocketIOClient.SocketIO(new Uri(Engine.Resolve(targetAddress)), new SocketIOOptions { Reconnection = enableReconnect });
            _client.OnAny((eventName, context) =>
            {
                var payload = context.GetValue<JsonElement>(0);
                Dispatch(eventName, payload.ValueKind == JsonValueKind.String ? payload.GetString() : payload.GetRawText());
                return Task.CompletedTask;
            });
            _client.ConnectAsync();
        }

        /// <summary>
        /// A string payload reaches the handlers as that string, an object as its JSON text.
        /// </summary>
        internal void Dispatch(string eventName, string data) => _loop.Post(_ =>
        {
            if (_handlers.TryGetValue(eventName, out var handlers))
                foreach (var handler in handlers.ToArray()) handler(data);
        }, null);

        public bool IsConnected() => _client != null && _client.Connected;

        public void Emit(string eventName, string data, bool dataIsPlainText) =>
            _client.EmitAsync(eventName, new object[] { dataIsPlainText ? data : JsonDocument.Parse(data).RootElement });

        internal void Close()
        {
            _client?.DisconnectAsync();
            _client?.Dispose();
        }
    }
}
