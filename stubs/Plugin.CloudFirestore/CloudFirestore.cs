// Stand-in for Plugin.CloudFirestore (CrossCloudFirestore, collections, documents, queries, MapTo): an in-memory
// document store of this process: collection -> document id -> fields named by [MapTo] (else the property name),
// first filled from firestore.json beside the app (the notices the app reads).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using Plugin.CloudFirestore.Attributes;

namespace Plugin.CloudFirestore.Attributes
{
    /// <summary>Field name of a property in the stored document.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class MapToAttribute : Attribute
    {
        public MapToAttribute(string mapping)
        {
            Mapping = mapping;
        }

        public string Mapping { get; }
    }
}

namespace Plugin.CloudFirestore
{
    /// <summary>Access to the document store.</summary>
    public static class CrossCloudFirestore
    {
        static readonly CloudFirestore current = new CloudFirestore();

        public static CloudFirestore Current => current;
    }

    /// <summary>The plugin's entry: its one database.</summary>
    public class CloudFirestore
    {
        public FirebaseFirestore Instance { get; } = new FirebaseFirestore();
    }

    /// <summary>The database: collections of documents, each a set of named fields.</summary>
    public class FirebaseFirestore
    {
        internal readonly Dictionary<string, Dictionary<string, Dictionary<string, object>>> Collections = new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();

        /// <summary>Loads firestore.json (collection -> document id -> fields; ISO 8601 strings are timestamps) when present.</summary>
        public FirebaseFirestore()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "firestore.json");
            if (!File.Exists(path))
                return;
            foreach (var coll in JsonDocument.Parse(File.ReadAllText(path)).RootElement.EnumerateObject())
                Collections[coll.Name] = coll.Value.EnumerateObject().ToDictionary(d => d.Name, d => d.Value.EnumerateObject().ToDictionary(f => f.Name, f => Value(f.Value)));
        }

        static object Value(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String:
                    return e.TryGetDateTime(out var time) ? time : e.GetString();
                case JsonValueKind.Number:
                    return e.TryGetInt64(out var number) ? number : e.GetDouble();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return e.GetBoolean();
                default:
                    return null;
            }
        }

        public CollectionReference Collection(string collectionPath)
        {
            return new CollectionReference(this, collectionPath);
        }
    }

    /// <summary>A query over one collection: filters, order and limit, run by <see cref="GetAsync"/>.</summary>
    public class Query
    {
        internal readonly FirebaseFirestore Store;
        internal readonly string Path;
        readonly List<Func<IEnumerable<DocumentSnapshot>, IEnumerable<DocumentSnapshot>>> steps;

        internal Query(FirebaseFirestore store, string path, List<Func<IEnumerable<DocumentSnapshot>, IEnumerable<DocumentSnapshot>>> steps)
        {
            Store = store;
            Path = path;
            this.steps = steps;
        }

        Query With(Func<IEnumerable<DocumentSnapshot>, IEnumerable<DocumentSnapshot>> step)
        {
            return new Query(Store, Path, new List<Func<IEnumerable<DocumentSnapshot>, IEnumerable<DocumentSnapshot>>>(steps) { step });
        }

        public Query WhereEqualsTo(string field, object value)
        {
            return With(docs => docs.Where(d => d.Data.TryGetValue(field, out var v) && Equals(v, value)));
        }

        public Query OrderBy(string field, bool descending = false)
        {
            return With(docs => descending
                ? docs.OrderByDescending(d => d.Field(field), Comparer<object>.Default)
                : docs.OrderBy(d => d.Field(field), Comparer<object>.Default));
        }

        public Query LimitTo(long limit)
        {
            return With(docs => docs.Take((int)limit));
        }

        public Task<QuerySnapshot> GetAsync()
        {
            IEnumerable<DocumentSnapshot> docs;
            lock (Store.Collections)
                docs = Store.Collections.TryGetValue(Path, out var coll)
                    ? coll.Select(p => new DocumentSnapshot(p.Key, p.Value)).ToList()
                    : new List<DocumentSnapshot>();
            foreach (var step in steps)
                docs = step(docs);
            return Task.FromResult(new QuerySnapshot(docs.ToList()));
        }
    }

    /// <summary>A collection: a query over all its documents.</summary>
    public class CollectionReference : Query
    {
        internal CollectionReference(FirebaseFirestore store, string path)
            : base(store, path, new List<Func<IEnumerable<DocumentSnapshot>, IEnumerable<DocumentSnapshot>>>())
        {
        }

        public DocumentReference Document(string documentPath)
        {
            return new DocumentReference(this, documentPath);
        }
    }

    /// <summary>One document of a collection.</summary>
    public class DocumentReference
    {
        readonly CollectionReference collection;

        internal DocumentReference(CollectionReference collection, string id)
        {
            this.collection = collection;
            Id = id;
        }

        public string Id { get; }

        /// <summary>Writes the document, replacing any document with the same id.</summary>
        public Task SetAsync(object documentData)
        {
            var fields = documentData.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(FieldName, p => p.GetValue(documentData));
            lock (collection.Store.Collections)
            {
                if (!collection.Store.Collections.TryGetValue(collection.Path, out var coll))
                    collection.Store.Collections[collection.Path] = coll = new Dictionary<string, Dictionary<string, object>>();
                coll[Id] = fields;
            }
            return Task.CompletedTask;
        }

        internal static string FieldName(PropertyInfo property)
        {
            return property.GetCustomAttribute<MapToAttribute>()?.Mapping ?? property.Name;
        }
    }

    /// <summary>The documents a query found.</summary>
    public class QuerySnapshot
    {
        internal QuerySnapshot(IReadOnlyList<DocumentSnapshot> documents)
        {
            Documents = documents;
        }

        public IEnumerable<DocumentSnapshot> Documents { get; }

        public IEnumerable<T> ToObjects<T>() where T : new()
        {
            return Documents.Select(d => d.ToObject<T>()).ToList();
        }
    }

    /// <summary>A read copy of one document; the page reads it as a dictionary of its fields.</summary>
    public class DocumentSnapshot : Dictionary<string, object>
    {
        internal DocumentSnapshot(string id, IDictionary<string, object> data)
            : base(data)
        {
            Id = id;
        }

        public string Id { get; }

        public IDictionary<string, object> Data => this;

        /// <summary>The value of a field, or null when the document lacks it.</summary>
        internal object Field(string field)
        {
            return Data.TryGetValue(field, out var value) ? value : null;
        }

        /// <summary>Fills a new T from the fields, matched by [MapTo] name or property name.</summary>
        public T ToObject<T>() where T : new()
        {
            var obj = new T();
            foreach (var p in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite))
            {
                if (!Data.TryGetValue(DocumentReference.FieldName(p), out var value))
                    continue;
                var type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                p.SetValue(obj, value == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type));
            }
            return obj;
        }
    }
}
