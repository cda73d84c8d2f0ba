/*
 * Builds three preconfigured WCF bindings for HTTPS endpoints: a custom binary-encoded one, a text
 * WSHttpBinding and a BasicHttpBinding, both of the latter using transport security. Each is
 * created fresh on every call with the timeouts and size limits set here, and none of them needs
 * client credentials.
 */
using System;
using System.ServiceModel.Channels;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Xml;

namespace Dratavo.CloudServices.Client
{
    public static class BindingHelper
    {
        /// <summary>
        /// Elements are added encoding first and transport last, the order a CustomBinding
        /// requires; the quota values are copied into the encoder's own ReaderQuotas instance.
        /// </summary>
        public static CustomBinding GetBinaryBinding()
        {
            var binding = new CustomBinding();

            binding.CloseTimeout = TimeSpan.FromSeconds(10);
            binding.OpenTimeout = TimeSpan.FromSeconds(10);
            binding.ReceiveTimeout = TimeSpan.FromMinutes(1);
            binding.SendTimeout = TimeSpan.FromMinutes(1);

            var readerQuotas = new XmlDictionaryReaderQuotas();

            readerQuotas.MaxArrayLength = 16384;
            readerQuotas.MaxBytesPerRead = 4096;
            readerQuotas.MaxNameTableCharCount = 16384;
            readerQuotas.MaxDepth = 64;
            readerQuotas.MaxStringContentLength = 640000;

            var encodingElement = new BinaryMessageEncodingBindingElement();

            readerQuotas.CopyTo(encodingElement.ReaderQuotas);

            binding.Elements.Add(encodingElement);

            var transportElement = new HttpsTransportBindingElement();

            transportElement.AuthenticationScheme = AuthenticationSchemes.Anonymous;
            // 524288 bytes is 512 KiB, matching the 512 * 1024 pool size of the WSHttpBinding.
            transportElement.MaxBufferPoolSize = 524288;
            // In buffered mode WCF requires MaxBufferSize to equal MaxReceivedMessageSize, so both
            // are raised to Int32.MaxValue together.
            transportElement.MaxReceivedMessageSize = Int32.MaxValue;
            transportElement.MaxBufferSize = Int32.MaxValue;
            transportElement.AllowCookies = true;
            transportElement.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
            transportElement.TransferMode = TransferMode.Buffered;

            binding.Elements.Add(transportElement);

            return binding;
        }

        /// <summary>
        /// Holds the same quota values GetBinaryBinding sets inline, and returns a new instance on
        /// every call for GetSecureWsHttpBinding.
        /// </summary>
        private static XmlDictionaryReaderQuotas GetDefaultReaderQuotas()
        {
            return new XmlDictionaryReaderQuotas
            {
                MaxArrayLength = 16384,
                MaxBytesPerRead = 4096,
                MaxNameTableCharCount = 16384,
                MaxDepth = 64,
                MaxStringContentLength = 640000,
            };
        }

        /// <summary>
        /// The object initializer runs after the constructor, so the SecurityMode.None argument is
        /// replaced by Transport, giving HTTPS with no client credentials. Messages are limited to
        /// 2 * 1024 * 1024 = 2,097,152 bytes.
        /// </summary>
        public static WSHttpBinding GetSecureWsHttpBinding()
        {
            return new WSHttpBinding(SecurityMode.None, reliableSessionEnabled: false)
            {
                // Prevent the framework from throwing 400 Bad Request errors.
                AllowCookies = false,

                CloseTimeout = TimeSpan.FromSeconds(10),
                OpenTimeout = TimeSpan.FromSeconds(10),
                ReceiveTimeout = TimeSpan.FromMinutes(1),
                SendTimeout = TimeSpan.FromMinutes(1),
                UseDefaultWebProxy = true,
                BypassProxyOnLocal = false,
                TransactionFlow = false,
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                MaxBufferPoolSize = 512 * 1024,
                MaxReceivedMessageSize = 2 * 1024 * 1024,
                MessageEncoding = WSMessageEncoding.Text,
                TextEncoding = Encoding.UTF8,
                ReaderQuotas = GetDefaultReaderQuotas(),
                Security =
                {
                    Mode = SecurityMode.Transport,
                    Message =
                    {
                        EstablishSecurityContext = false,
                        ClientCredentialType = MessageCredentialType.None,
                        NegotiateServiceCredential = false
                    },
                    Transport = {
                        ClientCredentialType = HttpClientCredentialType.None,
                    }
                }
            };
        }

        /// <summary>
        /// Uses shorter send, receive and close timeouts than the other two bindings and leaves
        /// size limits at the BasicHttpBinding defaults.
        /// </summary>
        public static BasicHttpBinding GetBasicHttpBinding()
        {
            return new BasicHttpBinding()
            {
                OpenTimeout = TimeSpan.FromSeconds(10),
                SendTimeout = TimeSpan.FromSeconds(10),
                ReceiveTimeout = TimeSpan.FromSeconds(30),
                CloseTimeout = TimeSpan.FromSeconds(5),
                // Security must be secure.
                Security =
                {
                    Mode = BasicHttpSecurityMode.Transport,
                    Transport = { ClientCredentialType = HttpClientCredentialType.None }
                }
            };
        }
    }
}
