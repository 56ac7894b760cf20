/*
 * Looks up the configured sender list through AdapterConfigLoader and resolves the matching
 * entry's thumbprint against the LocalMachine TrustedPeople store. Both public lookups share
 * FindFor, which walks the entries in collection order. The first match ends the search, even when
 * its thumbprint is empty or not found, so a later entry is never tried. Null means no matching
 * entry, no thumbprint, or no certificate with that thumbprint.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using dorvaFen.Adapter.Common.Configuration;
using dorvaFen.Adapter.Common.Interfaces;

namespace dorvaFen.Adapter.Common
{
    /// <summary>
    /// Finds a sender's certificate in LocalMachine TrustedPeople by the thumbprint configured for it.
    /// </summary>
    public class CertificateStore : ICertificateProvider
    {
        public X509Certificate2 GetEntityCertificate(string entityId)
        {
            return FindFor(entity => entity.EntityID == entityId);
        }

        public X509Certificate2 GetDefaultEntityCertificate()
        {
            // When several entries set isDefault, the first one in collection order wins.
            return FindFor(entity => entity.IsDefault);
        }

        private X509Certificate2 FindFor(Func<ServiceProviderInformation.ServiceProviderIdentityElement, bool> match)
        {
            foreach (ServiceProviderInformation.ServiceProviderIdentityElement entity in AdapterConfigLoader.GetServiceProviderInformationSection().ValidServiceProviders)
            {
                if (match(entity))
                {
                    return FindByThumbprint(entity.Thumbprint);
                }
            }
            return null;
        }

        private X509Certificate2 FindByThumbprint(string thumbprint)
        {
            if (string.IsNullOrEmpty(thumbprint))
            {
                return null;
            }
            X509Store store = new X509Store(StoreName.TrustedPeople, StoreLocation.LocalMachine);
            // Read-only access is enough for Find. The finally block closes the store whether Find
            // returns or throws.
            store.Open(OpenFlags.ReadOnly);
            try
            {
                // Passing false for validOnly returns the certificate even if its chain or
                // validity dates would not verify.
                X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                return found.Count > 0 ? found[0] : null;
            }
            finally
            {
                store.Close();
            }
        }
    }
}
