/*
 * Installs a PolicyInjectionInstanceProvider as the instance provider of the endpoints of a WCF
 * service host, so that WCF gets service instances from that provider, which is given the
 * endpoint's contract type.
 */
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace VelriMex.Services {
    /// <summary>
    /// Makes every endpoint of a service create its instances through a PolicyInjectionInstanceProvider.
    /// </summary>
    public class PolicyInjectionServiceBehavior : IServiceBehavior {

        /// <summary>
        /// Runs once the host has built its channel dispatchers. Each endpoint dispatcher is
        /// matched to the service description's endpoints by contract name and namespace, and gets
        /// a new provider for every match.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase) {
            foreach ( ChannelDispatcher channelDispatcher in serviceHostBase.ChannelDispatchers ) {
                foreach ( EndpointDispatcher endpointDispatcher in channelDispatcher.Endpoints ) {
                    foreach ( ServiceEndpoint endpoint in serviceDescription.Endpoints ) {
                        // An endpoint dispatcher with no matching contract keeps its default
                        // instance provider. If several endpoints share a contract, the last match
                        // replaces the earlier providers.
                        if ( endpoint.Contract.Name == endpointDispatcher.ContractName && endpoint.Contract.Namespace == endpointDispatcher.ContractNamespace ) {
                            endpointDispatcher.DispatchRuntime.InstanceProvider = new PolicyInjectionInstanceProvider( endpoint.Contract.ContractType );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This behavior adds no binding parameters and does no validation, so both hooks are
        /// empty.
        /// </summary>
        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters) {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase) {
        }
    }
}
