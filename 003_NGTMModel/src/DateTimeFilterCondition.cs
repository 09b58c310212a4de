using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// A date condition keeps either one value or two range bounds, depending on the operator. All
    /// values are seconds since the Unix epoch.
    /// </summary>
    public class DateTimeFilterCondition : FilterCondition
    {
        #region properties

        /// <summary>
        /// Multipurpose value used to filter the date.
        /// It's used in case of before, after, ... operators.
        /// It will be null in case of BetweenInclusive.
        /// 
        /// Value is the num of seconds elapsed from the Epoch (01/01/1970 00:00:00)
        /// Value should be set to null if it's absent
        /// </summary>
        [JsonProperty("filteringValue")]
        public ulong? FilteringValue { get; private set; }

        /// <summary>
        /// The first nullable date value used to filter the date.
        /// It's use in case of BetweenInclusive operator.
        /// If it's not a BetweenInclusive then this one will be null.
        /// 
        /// Value is the num of seconds elapsed from the Epoch (01/01/1970 00:00:00)
        /// Value should be set to null if it's absent
        /// </summary>
        [JsonProperty("firstFilteringValue")]
        public ulong? FirstFilteringValue { get; private set; }

        /// <summary>
        /// The second nullable date value used to filter the date.
        /// It's use in case of BetweenInclusive operator.
        /// If it's not a BetweenInclusive then this one will be null.
        /// 
        /// Value is the num of seconds elapsed from the Epoch (01/01/1970 00:00:00)
        /// Value should be set to null if it's absent
        /// </summary>
        [JsonProperty("secondFilteringValue")]
        public ulong? SecondFilteringValue { get; private set; }

        /// <summary>
        /// Filter operator type.
        /// </summary>
        [JsonProperty("operatorType")]
        public DateTimeOperatorType OperatorType { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeFilterCondition"/> class.
        /// </summary>
        /// <param name="fieldName">The name of the MetaFilteringData name field.</param>
        /// <param name="firstFilteringValue">The first filter date value. It's will be used as the only value
        /// in case the operator is not BetweenInclusive or as the first value in case of BetweenInclusive.</param>
        /// <param name="secondFilteringValue">The second date filter value. It will only be used in case of BetweenInclusive
        /// The first value is the date at which the filter starts and the second one is the one at which the filtering ends.</param>
        /// <param name="operatorType">Operator type.</param>
        public DateTimeFilterCondition(string fieldName, ulong? firstFilteringValue, ulong? secondFilteringValue,
            DateTimeOperatorType operatorType) : base(FilterMetaType.Date, fieldName)
        {
            // The constructor normalises the values so that only the fields meaningful for the
            // operator are non-null. The engine can then tell the two shapes apart by which fields
            // are present.
            if (operatorType == DateTimeOperatorType.BetweenInclusive)
            {
                // This is cleared even if a caller passes both values, so a BetweenInclusive
                // condition never carries a single value.
                FilteringValue = null;

                FirstFilteringValue = firstFilteringValue;
                SecondFilteringValue = secondFilteringValue;
            }
            else
            {
                // For single-value operators the first argument becomes the value and the second
                // argument is discarded. For example, (After, 1000, 2000) serializes as
                // filteringValue 1000 with both range fields null.
                FilteringValue = firstFilteringValue;

                FirstFilteringValue = null;
                SecondFilteringValue = null;
            }

            // The enum is serialized as its byte value, so reordering the members below changes
            // the wire format.
            OperatorType = operatorType;
        }

        #endregion

        /// <summary>
        /// How a Date meta will be compared to the value/s of this filter condition.
        /// </summary>
        public enum DateTimeOperatorType : byte
        {
            Before,
            BeforeOrAt,
            After,
            AfterOrAt,
            BetweenInclusive,
        }
    }
}
