using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// A number condition mirrors the date condition but uses signed 32-bit values, matching the
    /// Number meta type.
    /// </summary>
    public class NumberFilterCondition : FilterCondition
    {
        #region properties

        /// <summary>
        /// Multipurpose value used to filter the number.
        /// It's used in case of Equals, DoesNotEqual, ...
        /// Except for BetweenInclusive in which case this will be always null.
        /// </summary>
        [JsonProperty("filteringValue")]
        public int? FilteringValue { get; private set; }

        /// <summary>
        /// First filter value used in case of BetweenInclusive for the start of the number range.
        /// </summary>
        [JsonProperty("firstFilteringValue")]
        public int? FirstFilteringValue { get; private set; }

        /// <summary>
        /// Second filter value used in case of BetweenInclusive for the end of the number range.
        /// </summary>
        [JsonProperty("secondFilteringValue")]
        public int? SecondFilteringValue { get; private set; }

        /// <summary>
        /// Filter operator type.
        /// </summary>
        [JsonProperty("operatorType")]
        public NumberOperatorType OperatorType { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NumberFilterCondition"/> class.
        /// </summary>
        /// <param name="fieldName">The name of the MetaFilteringData name field.</param>
        /// <param name="firstFilteringValue">The number first filter value.
        /// All operators except for BetweenInclusive operator use this value.</param>
        /// <param name="secondFilteringValue">The second filter value. Used only with BetweenInclusive.</param>
        /// <param name="operatorType">Operator type.</param>
        public NumberFilterCondition(string fieldName, int firstFilteringValue, int? secondFilteringValue,
            NumberOperatorType operatorType) : base(FilterMetaType.Number, fieldName)
        {
            // The same normalisation as for dates. BetweenInclusive uses the two range fields, and
            // all other operators use FilteringValue alone.
            if (operatorType == NumberOperatorType.BetweenInclusive)
            {
                FilteringValue = null;

                // The lower bound is non-nullable in the signature, but the upper bound may still
                // be null. The range is not validated, so first may exceed second.
                FirstFilteringValue = firstFilteringValue;
                SecondFilteringValue = secondFilteringValue;
            }
            else
            {
                // The second argument is ignored for non-range operators. For example, (LessThan,
                // 5, 9) serializes as filteringValue 5 only.
                FilteringValue = firstFilteringValue;

                FirstFilteringValue = null;
                SecondFilteringValue = null;
            }

            OperatorType = operatorType;
        }


        #endregion

        /// <summary>
        /// How a number column will be filtered.
        /// </summary>
        public enum NumberOperatorType : byte
        {
            /// <summary>
            /// These are serialized as byte values 0 to 6, in this order.
            /// </summary>
            Equals,
            DoesNotEqual,
            LessThan,
            LessThanOrEqualTo,
            GreaterThan,
            GreaterThanOrEqualTo,
            BetweenInclusive
        }
    }
}
