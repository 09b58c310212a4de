using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// A text condition compared against one string value using the chosen operator.
    /// </summary>
    public class TextFilterCondition : FilterCondition
    {
        #region properties

        /// <summary>
        /// The value used to filter the text.
        /// </summary>
        [JsonProperty("filteringValue")]
        public string FilteringValue { get; private set; }

        /// <summary>
        /// Filter operation type.
        /// </summary>
        [JsonProperty("operatorType")]
        public TextOperatorType OperatorType { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TextFilterCondition"/> class.
        /// </summary>
        /// <param name="fieldName">The name of the MetaFilteringData name field.</param>
        /// <param name="filteringValue">The filter string value.</param>
        /// <param name="operatorType">Operator type.</param>
        public TextFilterCondition(string fieldName, string filteringValue, TextOperatorType operatorType) : base(
            FilterMetaType.Text, fieldName)
        {
            // A null or empty filtering value is accepted as is.
            FilteringValue = filteringValue;
            OperatorType = operatorType;
        }

        #endregion

        /// <summary>
        /// Serialized as byte values 0 to 3 in this order.
        /// </summary>
        public enum TextOperatorType : byte
        {
            Equals,
            DoesNotEqual,
            Contains,
            DoesNotContain
        }
    }
}
