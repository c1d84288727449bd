// Stand-in for Parse.ParseObject: a back-end object of a named class holding key/value fields.
// SaveAsync writes it to the local store (LocalStore) and gives it an ObjectId. The tasks are
// already complete when returned; a failure comes back as a faulted task.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseObject
    {
        private readonly string className;

        private readonly Dictionary<string, object> fields;

        public ParseObject(string className)
            : this(className, null, new Dictionary<string, object>())
        {
        }

        internal ParseObject(string className, string objectId, Dictionary<string, object> fields)
        {
            this.className = className;
            ObjectId = objectId;
            this.fields = fields;
        }

        /// <summary>
        /// Null until the object is first saved.
        /// </summary>
        public string ObjectId { get; private set; }

        /// <summary>
        /// A missing key throws KeyNotFoundException.
        /// </summary>
        public object this[string key]
        {
            get
            {
                return fields[key];
            }
            set
            {
                fields[key] = value;
            }
        }

        public static ParseQuery<ParseObject> GetQuery(string className)
        {
            return new ParseQuery<ParseObject>(className);
        }

        public bool ContainsKey(string key)
        {
            return fields.ContainsKey(key);
        }

        /// <summary>
        /// The field converted to T (numbers read back from the store come as long or double).
        /// </summary>
        public T Get<T>(string key)
        {
            object value = fields[key];
            if (value is T typed)
            {
                return typed;
            }
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public Task SaveAsync()
        {
            ObjectId = LocalStore.Save(className, ObjectId, fields);
            return Task.CompletedTask;
        }
    }
}
