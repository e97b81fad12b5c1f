using System.Runtime.Serialization;
using System.Threading.Tasks;
using DorsaTia.Logic.Base;

namespace DorsaTia.Logic.Types
{
    /// <summary>
    /// Clip text. Two instances are equal when their texts are equal.
    /// </summary>
    [DataContract(Namespace = "http://DorsaTia/2012/11", Name = "StringDorsaTia")]
    public class StringDorsaTia : IDorsaTiaCloneable
    {
        /// <summary>
        /// The field itself is the data member, and nothing outside construction or loading changes
        /// it.
        /// </summary>
        [DataMember]
        private string value;

        public StringDorsaTia(string value)
        {
            this.value = value;
        }

        public int Length
        {
            // A null text counts as length 0, as IsNullOrEmpty treats it as empty.
            get { return value == null ? 0 : value.Length; }
        }

        public static bool IsNullOrEmpty(StringDorsaTia text)
        {
            return text == null || string.IsNullOrEmpty(text.value);
        }

        public string ToLower()
        {
            // Uses the current culture, so results can differ between machines.
            return value == null ? null : value.ToLower();
        }

        public string Trim()
        {
            return value == null ? null : value.Trim();
        }

        public Task<object> CloneAsync()
        {
            return Task.FromResult((object)new StringDorsaTia(value));
        }

        public override string ToString()
        {
            return value;
        }

        public override bool Equals(object obj)
        {
            var other = obj as StringDorsaTia;
            // Two instances holding null texts are equal.
            return other != null && value == other.value;
        }

        public override int GetHashCode()
        {
            return value == null ? 0 : value.GetHashCode();
        }

        public static bool operator ==(StringDorsaTia left, StringDorsaTia right)
        {
            // ReferenceEquals avoids calling this operator again; two nulls are equal, but null
            // never equals an instance.
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(StringDorsaTia left, StringDorsaTia right)
        {
            return !(left == right);
        }
    }
}
