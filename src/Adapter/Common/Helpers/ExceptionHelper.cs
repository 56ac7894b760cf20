using System;
using System.ServiceModel;
using Dorvafen.ScriptExchange.DataContracts;

namespace dorvaFen.Adapter.Common.Helpers
{
    /// <summary>
    /// Turns a failure into the ServiceFault that the adapter's callers receive, and logs it.
    /// </summary>
    public static class ExceptionHelper
    {
        public static FaultException<ServiceFault> HandleException(string code, string message, ServiceName serviceName)
        {
            return HandleException(null, code, message, serviceName);
        }

        /// <summary>
        /// The cause's message, when there is one, follows the given message in the fault.
        /// </summary>
        public static FaultException<ServiceFault> HandleException(Exception ex, string code, string message, ServiceName serviceName)
        {
            string detail = ex == null ? message : message + " " + ex.Message;
            LogHelper.WriteError(string.Format("{0} {1}: {2}", serviceName, code, detail));
            ServiceFault fault = new ServiceFault() { Code = code, Message = detail };
            return new FaultException<ServiceFault>(fault, new FaultReason(detail), new FaultCode(code));
        }
    }
}
