/*
 * Error codes passed with a message to ExceptionHelper.HandleException. Each constant's value is
 * its own name, and every code except E00001 has a same-named text in ErrorMessages.
 */
namespace dorvaFen.Adapter.Common.Helpers
{
    public static class ErrorCodes
    {
        public const string E00001 = "E00001";
        public const string E99006 = "E99006";
        public const string E99016 = "E99016";
        public const string E99018 = "E99018";
        public const string E99022 = "E99022";
        public const string E99027 = "E99027";
        public const string E99030 = "E99030";
        public const string E99033 = "E99033";
    }
}
