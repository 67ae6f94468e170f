namespace Miralio.Prime.Core.Models
{
    /// <summary>
    /// A query parameter of a request
    /// </summary>
    public class QueryParam
    {
        /// <summary>
        /// Get the name
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Get the value
        /// </summary>
        public string Value { get; }

        public QueryParam(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
