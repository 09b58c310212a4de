using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// Meta Scheme (Mutable) items
    /// </summary>
    public class MetaSchemeItem
    {
        #region properties
        
        /// <summary>
        /// The type of the meta-scheme item.
        /// </summary>
        [JsonProperty("type")]
        public MetaItem.MetaType MetaType { get; private set; }

        /// <summary>
        /// The possible choices of (multi/single) pick list types.
        /// This property must not be null and must have at least one value if 
        /// <see cref="MetaType"/> is of type multi or single pick list, in any other case
        /// it must be null.
        /// </summary>
        [JsonProperty("choices")]
        public List<string> Choices { get; private set; }
        
        /// <summary>
        /// Text displayed
        /// </summary>
        [JsonProperty("text")]
        public string Text { get; private set; }
        
        #endregion
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Model.MetaSchemeItem"/> class.
        /// </summary>
        /// <param name="metaType">Meta type.</param>
        /// <param name="choices">Choices.</param>
        public MetaSchemeItem(MetaItem.MetaType metaType, List<string> choices = null)
        {
            // Pick-list types require choices, so null is rejected here. An empty list is still
            // accepted, and for non-pick-list types choices are not forced to null.
            if (choices == null)
            {
                if (metaType == MetaItem.MetaType.SinglePickList || metaType == MetaItem.MetaType.MultiPickList)
                {
                    // The exception is thrown before any property is set, so no partially built
                    // instance escapes.
                    throw new ArgumentException(nameof(choices) + " cannot be null if meta type is single or multipicklist.");
                }
            }

            MetaType = metaType;
            // Text has no constructor parameter and stays null unless deserialization sets it.
            Choices = choices;
        }

        #endregion
    }
}
