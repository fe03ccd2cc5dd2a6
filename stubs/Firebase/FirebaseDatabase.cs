// Stand-in for the Firebase Realtime Database (Firebase.Database): a small working replacement
// that keeps the database's JSON tree in memory (lost when the process ends). Reads and writes
// complete during the next frame; with no network (Application.internetReachability is
// NotReachable) they fail.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using UnityEngine;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        internal readonly JObject root = new JObject();

        /// <summary>The database of the default app.</summary>
        public static FirebaseDatabase DefaultInstance { get; private set; } = new FirebaseDatabase();

        public DatabaseReference RootReference
        {
            get { return new DatabaseReference(this, new string[0]); }
        }

        internal static void Reset()
        {
            DefaultInstance = new FirebaseDatabase();
        }
    }

    public class DatabaseReference
    {
        private readonly FirebaseDatabase database;
        private readonly string[] path;

        internal DatabaseReference(FirebaseDatabase database, string[] path)
        {
            this.database = database;
            this.path = path;
        }

        public DatabaseReference Child(string pathString)
        {
            List<string> childPath = new List<string>(path);
            childPath.AddRange(pathString.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
            return new DatabaseReference(database, childPath.ToArray());
        }

        public Task SetRawJsonValueAsync(string jsonValue)
        {
            return Send(() => Write(ParseRaw(jsonValue)));
        }

        public Task SetValueAsync(object value)
        {
            return Send(() => Write(JToken.FromObject(value)));
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            return Send(() =>
            {
                JToken node = Find();
                return new DataSnapshot(node == null ? null : node.DeepClone());
            });
        }

        /// <summary>The request reaches the database during the next frame (or fails with no network).</summary>
        private static Task<T> Send<T>(Func<T> request)
        {
            return PlugInFrames.NextFrameTask(() =>
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    throw new InvalidOperationException("Network error: the database is unreachable.");
                }
                return request();
            });
        }

        /// <summary>Reads the JSON as it was written (dates stay strings, decimals keep their digits).</summary>
        private static JToken ParseRaw(string json)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
            {
                return JToken.ReadFrom(reader);
            }
        }

        private JToken Find()
        {
            JToken node = database.root;
            foreach (string key in path)
            {
                node = node is JObject obj ? obj[key] : null;
                if (node == null)
                {
                    return null;
                }
            }
            return node;
        }

        /// <summary>Replaces the value at this path, making the objects above it.</summary>
        private bool Write(JToken value)
        {
            JObject parent = database.root;
            for (int i = 0; i < path.Length - 1; i++)
            {
                if (!(parent[path[i]] is JObject))
                {
                    parent[path[i]] = new JObject();
                }
                parent = (JObject)parent[path[i]];
            }
            parent[path[path.Length - 1]] = value;
            return true;
        }
    }

    public class DataSnapshot
    {
        private readonly JToken value;

        internal DataSnapshot(JToken value)
        {
            this.value = value;
        }

        public bool Exists
        {
            get { return value != null; }
        }

        public string GetRawJsonValue()
        {
            return value == null ? null : value.ToString(Formatting.None);
        }
    }
}
