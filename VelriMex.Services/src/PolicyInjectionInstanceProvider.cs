/*
 * Builds each WCF service object through a shared Enterprise Library policy injector, either as a
 * proxy exposing a given contract interface or, with no interface given, around a type derived
 * from MarshalByRefObject, and disposes released instances that are disposable.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using Microsoft.Practices.EnterpriseLibrary.PolicyInjection;

namespace VelriMex.Services {
    public class PolicyInjectionInstanceProvider : IInstanceProvider {

        Type serviceContractType;
        /// <summary>
        /// Shared by every provider and created by the first constructor that finds it unset.
        /// </summary>
        static PolicyInjector injector;
        static PolicyInjectorFactory fac = new PolicyInjectorFactory();

        public PolicyInjectionInstanceProvider( Type t ) {
            // A null type is accepted and means the service type itself is proxied.
            if ( t != null && t.IsInterface == false ) {
                throw new ArgumentException( "Specified Type must be an interface" );
            }
            this.serviceContractType = t;
            if ( injector == null ) {
                injector = PolicyInjectionInstanceProvider.fac.Create();
            }
        }
                                     
        #region IInstanceProvider Members

        public object GetInstance(InstanceContext instanceContext, Message message) {
            // The concrete type comes from the host description, not from the contract interface.
            Type t = instanceContext.Host.Description.ServiceType;
            if ( serviceContractType != null ) {
                return injector.Create(t,serviceContractType);
            } else {
                if ( t.IsMarshalByRef == false ) {
                    throw new ArgumentException( "Type Must inherit MarshalByRefObject if no ServiceInterface is Specified" );
                }
                return injector.Create(t);
            }
        }

        public object GetInstance(InstanceContext instanceContext) {
            // The message argument is never read, so passing null is harmless.
            return GetInstance(instanceContext, null);
        }

        public void ReleaseInstance(InstanceContext instanceContext, object instance) {
            // Instances that are not disposable are left for the garbage collector.
            IDisposable dis = instance as IDisposable;
            if ( dis != null ) {
                dis.Dispose();
            }
        }

        #endregion

    }
}
