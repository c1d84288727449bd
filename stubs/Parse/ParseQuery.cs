// Stand-in for Parse.ParseQuery<T>: a query over one class of the local store (LocalStore). Each
// Where/Skip/Limit call returns a new query with the added condition. Numbers compare by value;
// a field that is missing never equals or is less than anything. The tasks are already complete
// when returned; GetAsync faults when no object has the id.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseQuery<T> where T : ParseObject
    {
        private readonly string className;

        private readonly List<Func<ParseObject, bool>> conditions;

        private readonly int skip;

        private readonly int limit;

        /// <summary>
        /// With no Limit call the limit stays at int.MaxValue, so FindAsync returns every match,
        /// unlike Parse, whose server returns at most 100 objects by default.
        /// </summary>
        internal ParseQuery(string className)
            : this(className, new List<Func<ParseObject, bool>>(), 0, int.MaxValue)
        {
        }

        private ParseQuery(string className, List<Func<ParseObject, bool>> conditions, int skip, int limit)
        {
            this.className = className;
            this.conditions = conditions;
            this.skip = skip;
            this.limit = limit;
        }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            return Where(obj => obj.ContainsKey(key) && ValuesEqual(obj[key], value));
        }

        public ParseQuery<T> WhereNotEqualTo(string key, object value)
        {
            return Where(obj => !obj.ContainsKey(key) || !ValuesEqual(obj[key], value));
        }

        public ParseQuery<T> WhereLessThan(string key, object value)
        {
            return Where(obj => obj.ContainsKey(key) && Compare(obj[key], value) < 0);
        }

        public ParseQuery<T> Skip(int count)
        {
            return new ParseQuery<T>(className, conditions, count, limit);
        }

        public ParseQuery<T> Limit(int count)
        {
            return new ParseQuery<T>(className, conditions, skip, count);
        }

        public Task<IEnumerable<T>> FindAsync()
        {
            return Task.FromResult<IEnumerable<T>>(Matches().Skip(skip).Take(limit).ToList());
        }

        public Task<int> CountAsync()
        {
            return Task.FromResult(Matches().Count());
        }

        public Task<T> GetAsync(string objectId)
        {
            T match = Matches().FirstOrDefault(obj => obj.ObjectId == objectId);
            if (match == null)
            {
                // A missing id faults the task with InvalidOperationException here, unlike Parse,
                // which faults it with a ParseException whose code is ObjectNotFound.
                return Task.FromException<T>(new InvalidOperationException("No object found for the id " + objectId + "."));
            }
            return Task.FromResult(match);
        }

        private ParseQuery<T> Where(Func<ParseObject, bool> condition)
        {
            List<Func<ParseObject, bool>> added = new List<Func<ParseObject, bool>>(conditions);
            added.Add(condition);
            return new ParseQuery<T>(className, added, skip, limit);
        }

        private IEnumerable<T> Matches()
        {
            foreach (KeyValuePair<string, Dictionary<string, object>> stored in LocalStore.GetClass(className))
            {
                ParseObject obj = new ParseObject(className, stored.Key, stored.Value);
                if (conditions.All(condition => condition(obj)))
                {
                    yield return (T)obj;
                }
            }
        }

        private static bool ValuesEqual(object stored, object value)
        {
            if (IsNumber(stored) && IsNumber(value))
            {
                return Compare(stored, value) == 0;
            }
            return Equals(stored, value);
        }

        private static int Compare(object stored, object value)
        {
            if (IsNumber(stored) && IsNumber(value))
            {
                return Convert.ToDouble(stored, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            return string.CompareOrdinal(Convert.ToString(stored, CultureInfo.InvariantCulture), Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        private static bool IsNumber(object value)
        {
            return value is int || value is long || value is float || value is double || value is short || value is byte || value is decimal;
        }
    }
}
