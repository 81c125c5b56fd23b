/*
 * Builds WCF channel factories for contract T from a configuration file other than the
 * application's own. The endpoint description is assembled from that file's client section: the
 * endpoint for T's contract, its binding configuration, its endpoint behaviors and an identity.
 * Three static factories choose the mode. With no mode, the identity comes from the file's
 * attributes; Windows mode uses an SPN; Username mode derives the identity from
 * certificate-validation settings. An override URI, when given, replaces the file's address. Each
 * constructor stores its settings before calling InitializeEndpoint, because CreateDescription
 * reads them.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Security;

namespace Talmevio.Seltetec.Facade.Interface.Client
{
    public class ManualChannelFactory<T> : ChannelFactory<T>
    {
        /// <summary>
        /// Selects how GetIdentity builds the endpoint identity.
        /// </summary>
        private enum ChannelMode
        {
            NotSpecified,
            Username,
            Windows
        }

        string configurationPath;
        string preferredBindingName;
        string preferredEndpointName;
        string servicePrincipalName;
        private ChannelMode channelMode;
        private CertificateValidation? certificateValidation;
        private string certificateValidationValue;
        /// <summary>
        /// When set, replaces the address from the file while keeping the file's identity element
        /// and headers.
        /// </summary>
        private Uri overrideEndPoint;

        /// <summary>
        /// Windows mode: the identity is the given SPN, or the file's SPN when the given one is
        /// null.
        /// </summary>
        public static ManualChannelFactory<T> CreateIntegratedFactory(string configurationPath, string preferredBindingName, string preferredEndpointName, Uri overrideEndPoint, string servicePrincipalName)
        {
            return new ManualChannelFactory<T>(ChannelMode.Windows, configurationPath, preferredBindingName, preferredEndpointName, overrideEndPoint, servicePrincipalName, null, null)
                       {
                           channelMode = ChannelMode.Windows
                       };
        }

        /// <summary>
        /// Username mode: the identity comes from certificateValidation and its value, not from the
        /// file. The user name and password are left for the caller to set on Credentials.
        /// </summary>
        public static ManualChannelFactory<T> CreateCredentialedFactory(string configurationPath, string preferredBindingName, string preferredEndpointName, Uri overrideEndPoint, CertificateValidation? certificateValidation, string certificateValidationValue)
        {
            return new ManualChannelFactory<T>(ChannelMode.Username, configurationPath, preferredBindingName, preferredEndpointName, overrideEndPoint, null, certificateValidation, certificateValidationValue);
        }

        /// <summary>
        /// No mode and no override, so both the address and the identity come from the file.
        /// </summary>
        public static ManualChannelFactory<T> Create(string configurationPath, string preferredBindingName, string preferredEndpointName)
        {
            return new ManualChannelFactory<T>(configurationPath, preferredBindingName, preferredEndpointName)
                       {
                           channelMode = ChannelMode.NotSpecified
                       };
        }

        ManualChannelFactory()
        {
        }

        ManualChannelFactory(string configurationPath, string preferredBindingName, string preferredEndpointName)
            : base(typeof(T))
        {
            this.configurationPath = configurationPath;
            this.preferredBindingName = preferredBindingName;
            this.preferredEndpointName = preferredEndpointName;
            this.channelMode = ChannelMode.NotSpecified;
            // Must stay after the field assignments, because the description built here reads
            // configurationPath, the preferred names and the identity settings.
            this.InitializeEndpoint((string)null, null);
        }

        private ManualChannelFactory(ChannelMode channelMode, string configurationPath, string preferredBindingName, string preferredEndpointName, Uri overrideEndPoint, string servicePrincipalName, CertificateValidation? certificateValidation, string certificateValidationValue)
            : base(typeof(T))
        {
            this.configurationPath = configurationPath;
            this.overrideEndPoint = overrideEndPoint;
            this.preferredBindingName = preferredBindingName;
            this.preferredEndpointName = preferredEndpointName;
            this.servicePrincipalName = servicePrincipalName;
            this.certificateValidation = certificateValidation;
            this.certificateValidationValue = certificateValidationValue;
            this.channelMode = channelMode;
            this.InitializeEndpoint((string)null, null);
        }

        /// <summary>
        /// Starts from the base description and fills only what is still missing (binding, address,
        /// behaviors) from the file. The last client endpoint whose contract matches T's
        /// configuration name wins, unless one matches preferredEndpointName case-insensitively,
        /// which stops the search. With endpoints A, B and C for the contract and preferred name
        /// "b", B is used; with no match, C is used. With no matching endpoint, the base
        /// description is returned unchanged.
        /// </summary>
        protected override ServiceEndpoint CreateDescription()
        {
            ServiceEndpoint serviceEndpoint = base.CreateDescription();
            // Mono's base constructor calls this before the fields are assigned; InitializeEndpoint
            // builds the description again once they are.
            if (this.configurationPath == null)
            {
                return serviceEndpoint;
            }

            // Maps the file as an exe configuration so its system.serviceModel group can be read
            // without touching the application's own config.
            System.Configuration.Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap() { ExeConfigFilename = this.configurationPath }, ConfigurationUserLevel.None);
            ServiceModelSectionGroup group = ServiceModelSectionGroup.GetSectionGroup(configuration);

            ChannelEndpointElement selectedEndpoint = null;

            foreach (ChannelEndpointElement endpoint in group.Client.Endpoints)
            {
                if (endpoint.Contract == serviceEndpoint.Contract.ConfigurationName)
                {
                    selectedEndpoint = endpoint;

                    if (this.preferredEndpointName != null && string.Compare(selectedEndpoint.Name, this.preferredEndpointName, true) == 0)
                    {
                        break;
                    }
                }
            }

            if (selectedEndpoint != null)
            {
                if (serviceEndpoint.Binding == null)
                {
                    serviceEndpoint.Binding = this.CreateBinding(selectedEndpoint.Binding, group);
                }

                if (serviceEndpoint.Address == null)
                {
                    if (this.overrideEndPoint == null)
                    {
                        serviceEndpoint.Address = new EndpointAddress(selectedEndpoint.Address, this.GetIdentity(selectedEndpoint.Identity), selectedEndpoint.Headers.Headers);
                    }
                    else
                    {
                        serviceEndpoint.Address = new EndpointAddress(this.overrideEndPoint, this.GetIdentity(selectedEndpoint.Identity), selectedEndpoint.Headers.Headers);
                    }
                }

                if (serviceEndpoint.Behaviors.Count == 0 && !string.IsNullOrEmpty(selectedEndpoint.BehaviorConfiguration))
                {
                    this.AddBehaviors(selectedEndpoint.BehaviorConfiguration, serviceEndpoint, group);
                }

                // The endpoint takes the contract name from the file as its name.
                serviceEndpoint.Name = selectedEndpoint.Contract;
            }

            return serviceEndpoint;
        }

        /// <summary>
        /// bindingName is the binding section named by the endpoint's binding attribute, not a
        /// configuration name. Within the section, the last configuration wins unless one's name
        /// matches preferredBindingName case-insensitively. A section with no configurations
        /// returns null, leaving the endpoint without a binding.
        /// </summary>
        private Binding CreateBinding(string bindingName, ServiceModelSectionGroup group)
        {
            BindingCollectionElement bindingElementCollection = group.Bindings[bindingName];

            if (bindingElementCollection.ConfiguredBindings.Count > 0)
            {
                IBindingConfigurationElement configurationElement = null;

                foreach (IBindingConfigurationElement element in bindingElementCollection.ConfiguredBindings)
                {
                    configurationElement = element;

                    if (this.preferredBindingName != null && string.Compare(configurationElement.Name, this.preferredBindingName, true) == 0)
                    {
                        break;
                    }
                }

                if (configurationElement != null)
                {
                    Binding binding = this.GetBinding(configurationElement);
                    // An element GetBinding does not list, or one derived from a listed one (such as
                    // ws2007HttpBinding), gets the binding type its section names.
                    if (binding == null || binding.GetType() != bindingElementCollection.BindingType)
                    {
                        binding = (Binding)Activator.CreateInstance(bindingElementCollection.BindingType);
                    }
                    // Copies the element's configured settings onto the new binding instance.
                    configurationElement.ApplyConfiguration(binding);
                    return binding;
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Creates every extension in the named endpoint behavior through the non-public
        /// CreateBehavior method, invoked by reflection, and adds each non-null result to the
        /// endpoint.
        /// </summary>
        private void AddBehaviors(string behaviorConfiguration, ServiceEndpoint serviceEndpoint, ServiceModelSectionGroup group)
        {
            EndpointBehaviorElement behaviorElement = group.Behaviors.EndpointBehaviors[behaviorConfiguration];

            for (int i = 0; i < behaviorElement.Count; i++)
            {
                BehaviorExtensionElement behaviorExtension = behaviorElement[i];
                object extension = behaviorExtension.GetType().InvokeMember("CreateBehavior",
                   BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, behaviorExtension, null);
                if (extension != null)
                {
                    serviceEndpoint.Behaviors.Add((IEndpointBehavior)extension);
                }
            }
        }

        /// <summary>
        /// Chooses the endpoint identity by mode. The file's identity element is read only in
        /// Windows mode without an SPN and in the no-mode case.
        /// </summary>
        private EndpointIdentity GetIdentity(IdentityElement element)
        {
            PropertyInformationCollection properties = element.ElementInformation.Properties;

            if (this.channelMode == ChannelMode.Username)
            {
                if (this.certificateValidation.HasValue)
                {
                    // An https override URI gets no identity, whatever validation was configured.
                    if (this.overrideEndPoint != null && this.overrideEndPoint.Scheme.StartsWith("https", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return null;
                    } 

                    if (this.certificateValidation.Value == CertificateValidation.Dns)
                    {
                        return EndpointIdentity.CreateDnsIdentity(this.certificateValidationValue);
                    }

                    // Any validation other than Dns treats the value as a base64-encoded
                    // certificate; invalid base64 throws FormatException.
                    return EndpointIdentity.CreateX509CertificateIdentity(new X509Certificate2(Convert.FromBase64String(this.certificateValidationValue)));
                }

                // Username mode without validation settings uses no identity.
                return null;
            }

            if (this.channelMode == ChannelMode.Windows)
            {
                if (this.servicePrincipalName != null)
                {
                    return EndpointIdentity.CreateSpnIdentity(this.servicePrincipalName);
                }

                return EndpointIdentity.CreateSpnIdentity(element.ServicePrincipalName.Value);
            }

            // Without a mode, the first identity attribute set explicitly in the file wins, in
            // this order: UPN, SPN, DNS, RSA, certificate. If none is set, no identity is used.
            if (properties["userPrincipalName"].ValueOrigin != PropertyValueOrigin.Default)
            {
                return EndpointIdentity.CreateUpnIdentity(element.UserPrincipalName.Value);
            }
            else if (properties["servicePrincipalName"].ValueOrigin != PropertyValueOrigin.Default)
            {
                return EndpointIdentity.CreateSpnIdentity(element.ServicePrincipalName.Value);
            }
            else if (properties["dns"].ValueOrigin != PropertyValueOrigin.Default)
            {
                return EndpointIdentity.CreateDnsIdentity(element.Dns.Value);
            }
            else if (properties["rsa"].ValueOrigin != PropertyValueOrigin.Default)
            {
                return EndpointIdentity.CreateRsaIdentity(element.Rsa.Value);
            }
            else if (properties["certificate"].ValueOrigin != PropertyValueOrigin.Default)
            {
                X509Certificate2Collection supportingCertificates = new X509Certificate2Collection();

                // The attribute holds a base64-encoded certificate collection: the first
                // certificate becomes the identity and the rest are passed as supporting
                // certificates.
                supportingCertificates.Import(Convert.FromBase64String(element.Certificate.EncodedValue));

                if (supportingCertificates.Count == 0)
                {
                    throw new InvalidOperationException("UnableToLoadCertificateIdentity");
                }

                X509Certificate2 primaryCertificate = supportingCertificates[0];
                supportingCertificates.RemoveAt(0);

                return EndpointIdentity.CreateX509CertificateIdentity(primaryCertificate, supportingCertificates);
            }

            return null;
        }

        /// <summary>
        /// Maps a configuration element type to a new instance of the matching standard binding.
        /// Any other type returns null, and CreateBinding then uses the section's binding type.
        /// </summary>
        private Binding GetBinding(IBindingConfigurationElement configurationElement)
        {
            if (configurationElement is CustomBindingElement)
            {
                return new CustomBinding();
            }
            else if (configurationElement is BasicHttpBindingElement)
            {
                return new BasicHttpBinding();
            }
            else if (configurationElement is NetMsmqBindingElement)
            {
                return new NetMsmqBinding();
            }
            else if (configurationElement is NetNamedPipeBindingElement)
            {
                return new NetNamedPipeBinding();
            }
            else if (configurationElement is NetTcpBindingElement)
            {
                return new NetTcpBinding();
            }
            else if (configurationElement is WSDualHttpBindingElement)
            {
                return new WSDualHttpBinding();
            }
            else if (configurationElement is WSHttpBindingElement)
            {
                return new WSHttpBinding();
            }
            else if (configurationElement is WSFederationHttpBindingElement)
            {
                return new WSFederationHttpBinding();
            }

            return null;
        }
    }
}
