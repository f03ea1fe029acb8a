/*
 * Hosts the parts management service from a console. Main takes the address from the first
 * argument or a local default, sends trace output to the console, and opens the host that
 * CreateHost builds. CreateHost adds one basicHttpBinding endpoint and the policy injection
 * service behavior. It also gives each operation a behavior that wraps the dispatch formatter, so
 * unreadable request bodies become SOAP faults.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;
using GALMEMEX.Mfg.SCM.Svc.WCF.ServiceContracts;
using GALMEMEX.Mfg.SCM.Svc.WCF.ServiceImplementation;
using VelriMex.Services;

namespace PartsMgmtHost
{
    /// <summary>
    /// Self-hosts PartsMgmtService on basicHttpBinding, its instances made through policy injection.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "http://localhost:8731/PartsMgmtService";
            Trace.Listeners.Add(new ConsoleTraceListener());
            Trace.AutoFlush = true;
            using (ServiceHost host = CreateHost(address))
            {
                // Opening applies the behaviors added in CreateHost; a line of input then closes
                // the host.
                host.Open();
                Console.WriteLine("PartsMgmtService listening on " + address);
                // With its input closed (ReadLine gives null at once) the host keeps serving until stopped.
                if (Console.ReadLine() == null)
                {
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
                }
                host.Close();
            }
        }

        /// <summary>The service's host at the address, not yet opened.</summary>
        public static ServiceHost CreateHost(string address)
        {
            ServiceHost host = new ServiceHost(typeof(PartsMgmtService), new Uri(address));
            // The empty relative address puts the endpoint at the base address itself.
            host.AddServiceEndpoint(typeof(IPartsMgmtServiceContract), new BasicHttpBinding(), "");
            host.Description.Behaviors.Add(new PolicyInjectionServiceBehavior());
            // Endpoints[0] is the endpoint just added, so every operation of the contract gets the
            // wrapper before the host opens.
            foreach (OperationDescription operation in host.Description.Endpoints[0].Contract.Operations)
                operation.Behaviors.Add(new FaultOnUnreadableBody());
            return host;
        }

        private class FaultOnUnreadableBody : IOperationBehavior
        {
            public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
            {
                // Replaces the formatter with one that delegates to the original.
                dispatchOperation.Formatter = new FaultOnUnreadableBodyFormatter(dispatchOperation.Formatter);
            }

            /// <summary>
            /// The other behavior hooks do nothing, because this host only changes dispatch.
            /// </summary>
            public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters) { }
            public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation) { }
            public void Validate(OperationDescription operationDescription) { }
        }

        /// <summary>
        /// Mono's dispatcher drops the connection when a request body cannot be read; this answers
        /// with a SOAP fault instead, as WCF does on .NET.
        /// </summary>
        private class FaultOnUnreadableBodyFormatter : IDispatchMessageFormatter
        {
            private readonly IDispatchMessageFormatter inner;

            public FaultOnUnreadableBodyFormatter(IDispatchMessageFormatter inner)
            {
                this.inner = inner;
            }

            public void DeserializeRequest(Message message, object[] parameters)
            {
                try
                {
                    inner.DeserializeRequest(message, parameters);
                }
                catch (XmlException ex)
                {
                    // Only XML read errors turn into a fault carrying the parser's message; other
                    // exceptions pass through unchanged.
                    throw new FaultException(ex.Message);
                }
            }

            public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
            {
                // Replies are serialized by the wrapped formatter without change.
                return inner.SerializeReply(messageVersion, parameters, result);
            }
        }
    }
}
