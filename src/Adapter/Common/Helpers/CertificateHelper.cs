using System.Security.Cryptography.X509Certificates;

namespace dorvaFen.Adapter.Common.Helpers
{
    public static class CertificateHelper
    {
        /// <summary>
        /// Loads a .pfx or .p12 file with its password and adds it to the LocalMachine personal store.
        /// </summary>
        public static X509Certificate2 InstallCertificateToWindowsStore(string path, string password)
        {
            X509Certificate2 certificate = new X509Certificate2(path, password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            try
            {
                store.Add(certificate);
            }
            finally
            {
                store.Close();
            }
            return certificate;
        }
    }
}
