using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// The base properties created at the time of the creation of a TM.
    /// None of these properties can be changed since they are used to create the TM.
    /// </summary>
    public class CoreTMProperties
    {
        #region properties

        /// <summary>
        /// Immutable TM properties that are set at the time of creation.
        /// </summary>
        [JsonProperty("createProps")]
        public ImmutableTMProperties ImmutableProperties { get; private set; }

        /// <summary>
        /// Other TM properties that may be changed at a later time.
        /// </summary>
        [JsonProperty("mutableProps")]
        public MutableTMProperties MutableProperties { get; private set; }

        #endregion
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Model.CoreTMProperties"/> class.
        /// </summary>
        /// <param name="immutableProperties">Immutable Properties.</param>
        /// <param name="mutableProperties">Mutable Properties.</param>
        public CoreTMProperties(
            ImmutableTMProperties immutableProperties,
            MutableTMProperties mutableProperties)
        {
            // Both parts are stored as given without null checks, so either one may be null after
            // construction or deserialization.
            ImmutableProperties = immutableProperties;
            MutableProperties = mutableProperties;
        }

        #endregion
    }
}
