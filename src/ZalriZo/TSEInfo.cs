/*
 * Describes, as plain settable properties, the shape of a nested response with function and result
 * strings and an output object holding two groups of details, so a JSON serializer can fill it by
 * matching property names such as tseHealth to keys of the same spelling. The nested classes only
 * group the types, and each one is reached through a property of its parent, as in
 * output.smartInformation.dataIntegrity.
 */
using System;
using Newtonsoft.Json;

namespace ZalriZo
{
    public class TSEInfo
    {
        public string function { get; set; }
        /// <summary>
        /// Stays null when the source omits the key, so callers reading output.smartInformation or
        /// output.tseInformation must check each level first.
        /// </summary>
        public Output output { get; set; }
        public string result { get; set; }

        /// <summary>
        /// Pairs a health string with a count, the same two-part shape used by EraseLifetimeStatus
        /// and SpareBlockStatus.
        /// </summary>
        public class DataIntegrity
        {
            public string healthStatus { get; set; }
            public int uncorrectableECCErrors { get; set; }
        }

        public class EraseLifetimeStatus
        {
            public string healthStatus { get; set; }
            public int remainingEraseCounts { get; set; }
        }

        public class Output
        {
            public SmartInformation smartInformation { get; set; }
            public TseInformation tseInformation { get; set; }
        }

        public class SmartInformation
        {
            public DataIntegrity dataIntegrity { get; set; }
            public EraseLifetimeStatus eraseLifetimeStatus { get; set; }
            /// <summary>
            /// Value types here default to false or 0 when a key is missing, so an absent value
            /// reads the same as a real false or 0.
            /// </summary>
            public bool isReplacementNeeded { get; set; }
            public int remainingTenYearsDataRetention { get; set; }
            public SpareBlockStatus spareBlockStatus { get; set; }
            public string tseHealth { get; set; }
        }

        public class SpareBlockStatus
        {
            public string healthStatus { get; set; }
            public int remainingSpareBlocks { get; set; }
        }

        public class TseInformation
        {
            public string cdcHash { get; set; }
            public string cdcId { get; set; }
            /// <summary>
            /// Held as a DateTime, unlike lastExportExecutedDate, which stays an unparsed string; a
            /// missing key leaves DateTime.MinValue.
            /// </summary>
            public DateTime certificateExpirationDate { get; set; }
            public int createdSignatures { get; set; }
            public int hardwareVersion { get; set; }
            public bool hasPassedSelfTest { get; set; }
            public bool hasValidTime { get; set; }
            public bool isExportEnabledIfCspTestFails { get; set; }
            public bool isTSEUnlocked { get; set; }
            public bool isTransactionInProgress { get; set; }
            public string lastExportExecutedDate { get; set; }
            public int maxRegisteredClients { get; set; }
            public int maxSignatures { get; set; }
            public int maxStartedTransactions { get; set; }
            public int maxUpdateDelay { get; set; }
            public string modelName { get; set; }
            public int registeredClients { get; set; }
            public int remainingSignatures { get; set; }
            public string serialNumber { get; set; }
            public string signatureAlgorithm { get; set; }
            public int softwareVersion { get; set; }
            public int startedTransactions { get; set; }
            public int tarExportSize { get; set; }
            public int timeUntilNextSelfTest { get; set; }
            public int tseCapacity { get; set; }
            public int tseCurrentSize { get; set; }
            public string tseDescription { get; set; }
            public string tseInitializationState { get; set; }
            public string vendorType { get; set; }
            public string tsePublicKey { get; set; }
        }
    }
}
