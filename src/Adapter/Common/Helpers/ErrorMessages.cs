/*
 * Texts for faults and log entries, named after the ErrorCodes constant they go with. E99029 and
 * E99031 have no matching code and read as status notes rather than errors.
 */
namespace dorvaFen.Adapter.Common.Helpers
{
    public static class ErrorMessages
    {
        public const string E99006 = "The dorvaFen Gateway returned an error.";
        public const string E99016 = "The message could not be delivered and has been stored for later delivery.";
        public const string E99018 = "A SCID could not be generated.";
        public const string E99022 = "The message could not be sent.";
        /// <summary>
        /// The {0} placeholder takes the sender id, so this text has to go through string.Format
        /// before it is shown.
        /// </summary>
        public const string E99027 = "The sender {0} is not configured in the adapter.";
        public const string E99029 = "Ping successful.";
        public const string E99030 = "Communication with the dorvaFen Gateway failed.";
        public const string E99031 = "Adapter version audited";
        public const string E99033 = "The message could not be delivered and has not been stored; manual intervention is required.";
    }
}
