/*
 * Declares the configuration section that lists the senders the adapter may act for, as a keyed
 * collection of elements. CertificateStore walks this collection to find a sender's or the default
 * sender's entry. Each element's thumbprint then selects a certificate.
 */
using System.Configuration;

namespace dorvaFen.Adapter.Common.Configuration
{
    /// <summary>
    /// The configured senders: each one's entity id, health identity code, certificate
    /// thumbprint and whether it is the default.
    /// </summary>
    public class ServiceProviderInformation : ConfigurationSection
    {
        /// <summary>
        /// The collection is the section's default collection. The indexer name below must stay
        /// equal to the name given here, or the getter returns null.
        /// </summary>
        [ConfigurationProperty("validServiceProviders", IsDefaultCollection = true)]
        [ConfigurationCollection(typeof(ServiceProviderIdentityElement))]
        public ServiceProviderIdentityCollection ValidServiceProviders
        {
            get { return (ServiceProviderIdentityCollection)this["validServiceProviders"]; }
        }

        public class ServiceProviderIdentityCollection : ConfigurationElementCollection
        {
            // A repeated entityID loads; AdapterCore keeps the later one.
            protected override bool ThrowOnDuplicate
            {
                get { return false; }
            }

            protected override ConfigurationElement CreateNewElement()
            {
                return new ServiceProviderIdentityElement();
            }

            protected override object GetElementKey(ConfigurationElement element)
            {
                // Elements are keyed by entityID, the same value CertificateStore compares against
                // when it looks up a sender.
                return ((ServiceProviderIdentityElement)element).EntityID;
            }
        }

        public class ServiceProviderIdentityElement : ConfigurationElement
        {
            /// <summary>
            /// A missing entityID or healthIdentityCode makes loading the section throw
            /// ConfigurationErrorsException.
            /// </summary>
            [ConfigurationProperty("entityID", IsRequired = true, IsKey = true)]
            public string EntityID
            {
                get { return (string)this["entityID"]; }
            }

            [ConfigurationProperty("healthIdentityCode", IsRequired = true)]
            public string HealthIdentityCode
            {
                get { return (string)this["healthIdentityCode"]; }
            }

            /// <summary>
            /// Nothing stops several entries from being marked default. CertificateStore takes the
            /// first of them.
            /// </summary>
            [ConfigurationProperty("isDefault", DefaultValue = false)]
            public bool IsDefault
            {
                get { return (bool)this["isDefault"]; }
            }

            /// <summary>
            /// The empty default makes an entry without a thumbprint resolve to no certificate
            /// rather than fail.
            /// </summary>
            [ConfigurationProperty("thumbprint", DefaultValue = "")]
            public string Thumbprint
            {
                get { return (string)this["thumbprint"]; }
            }
        }
    }
}
