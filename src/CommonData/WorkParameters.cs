using System;
using System.Collections.Generic;

namespace CommonData
{
    /// <summary>
    /// The named input values of a DAO call. The DAOs splice them into T-SQL text through
    /// GetSqlParam and GetNullSqlParam, which quote them as string literals.
    /// </summary>
    public class WorkParameters
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// Sets a value, replacing any value already set under the name.
        /// </summary>
        /// <param name="name">parameter name</param>
        /// <param name="value">parameter value</param>
        public void SetParam(string name, string value)
        {
            values[name] = value;
        }

        /// <summary>
        /// Gets a value.
        /// </summary>
        /// <param name="name">parameter name</param>
        /// <returns>the value, null when the name is not set</returns>
        public string GetParam(string name)
        {
            string value;
            return values.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// Tells whether a value is set under the name.
        /// </summary>
        /// <param name="name">parameter name</param>
        /// <returns>true when the name is set</returns>
        public bool Contains(string name)
        {
            return values.ContainsKey(name);
        }

        /// <summary>
        /// Gets a value as a T-SQL string literal.
        /// </summary>
        /// <param name="name">parameter name</param>
        /// <returns>the value between single quotes with its quotes doubled; '' when the name is not set</returns>
        public string GetSqlParam(string name)
        {
            return "'" + Function.Quote(GetParam(name)) + "'";
        }

        /// <summary>
        /// Gets a value as a T-SQL string literal, or NULL when it is empty.
        /// </summary>
        /// <param name="name">parameter name</param>
        /// <returns>NULL when the value is empty or not set, else as GetSqlParam</returns>
        public string GetNullSqlParam(string name)
        {
            return String.IsNullOrEmpty(GetParam(name)) ? "NULL" : GetSqlParam(name);
        }
    }
}
