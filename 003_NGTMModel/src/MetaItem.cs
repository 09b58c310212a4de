using System;
using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// Meta data related to an entry in a memory.
    /// </summary>
    public class MetaItem
    {
        #region properties
        
        /// <summary>
        /// What sort of data this meta has. The meta can only hold one of these data types at the same time.
        /// See MetaType for definitions.
        /// </summary>
        [JsonProperty("type")]
        public MetaType Type { get; private set; }

        /// <summary>
        /// The actual meta value. The meta can only hold one of these types at the same time.
        /// </summary>
        [JsonProperty("value")]
        public object Value { get; private set; }

        /// <summary>
        /// Whether the Mutable meta-data of a tm created this meta item or not.
        /// If this is false then the value should be ignored since this meta item's
        /// value is unknown.
        /// </summary>
        [JsonProperty("custom")]
        public bool IsCustom { get; private set; }

        #endregion
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Model.MetaItem"/> class.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <param name="value">Value.</param>
        /// <param name="custom">If set to <c>true</c> custom.</param>
        public MetaItem(MetaType type, object value, bool custom)
        {
            // Type and Value are not checked against each other here, so a caller must keep the
            // object's runtime type consistent with Type.
            Type = type;
            Value = value;
            IsCustom = custom;
        }

        #endregion

        #region enums

        /// <summary>
        /// This enum has an int underlying type and is serialized numerically. Its order must stay
        /// aligned with FilterCondition.FilterMetaType, which lists the same kinds in the same
        /// order.
        /// </summary>
        public enum MetaType
        {
            Invalid,
            /// <summary>
            /// Invalid is the default 0 value, so an uninitialised MetaItem reports Invalid.
            /// </summary>
            Text,
            /// <summary>
            /// This can only have values coming from the ChoiceRegistry object.
            /// It has to be present in MetaSchemeItem.Choices field - if not set then automatically added.
            /// </summary>
            SinglePickList,
            /// <summary>
            /// This can only have values coming from the ChoiceRegistry object.
            /// It has to be presnd in MetaSchemeItem.Choices field - if not set then automatically added.
            /// 
            /// It represents multiple values in a single meta item by using the or operator '|'.
            /// </summary>
            MultiPickList,
            /// <summary>
            /// This can only have values spanning into the 32bit integers / int
            /// </summary>
            Number,
            /// <summary>
            /// Contains a date
            /// </summary>
            Date
        }

        #endregion
    }
}
