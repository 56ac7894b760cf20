using System.Security.Cryptography.X509Certificates;

namespace dorvaFen.Adapter.Common.Interfaces
{
    public interface ICertificateProvider
    {
        /// <summary>
        /// The sender's certificate, or null when it has none.
        /// </summary>
        X509Certificate2 GetEntityCertificate(string entityId);
    }
}
