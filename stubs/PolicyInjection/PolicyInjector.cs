// Stand-in for Microsoft.Practices.EnterpriseLibrary.PolicyInjection (served by no registry):
// only the members this project calls. A RealProxy really intercepts each call; a method that
// carries TagAttribute on the target class gets one System.Diagnostics.Trace line.
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Microsoft.Practices.EnterpriseLibrary.PolicyInjection
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Interface)]
    public class TagAttribute : Attribute
    {
        public TagAttribute(string tag) { Tag = tag; }

        public string Tag { get; private set; }
    }

    public class PolicyInjectorFactory
    {
        public PolicyInjector Create() { return new PolicyInjector(); }
    }

    public class PolicyInjector
    {
        /// <summary>Creates an instance of type, seen through the interface typeToReturn.</summary>
        public object Create(Type type, Type typeToReturn)
        {
            return new InterceptingProxy(Activator.CreateInstance(type), typeToReturn).GetTransparentProxy();
        }

        /// <summary>Creates an instance of a MarshalByRefObject type.</summary>
        public object Create(Type type)
        {
            return Create(type, type);
        }

        private class InterceptingProxy : RealProxy
        {
            private readonly object target;

            public InterceptingProxy(object target, Type typeToReturn) : base(typeToReturn)
            {
                this.target = target;
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                MethodInfo method = TargetMethod((MethodInfo)call.MethodBase);
                // In Enterprise Library a TagAttribute only marks members for a tag matching rule,
                // and nothing runs unless a configured policy matches it. This stub reads no
                // configuration: every tag on the target method writes a trace line.
                foreach (TagAttribute tag in method.GetCustomAttributes(typeof(TagAttribute), true))
                {
                    Trace.WriteLine(string.Format("Policy '{0}': {1}.{2}", tag.Tag, target.GetType().Name, method.Name));
                }
                object[] args = call.Args;
                try
                {
                    object result = method.Invoke(target, args);
                    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException ex)
                {
                    return new ReturnMessage(ex.InnerException, call);
                }
            }

            private MethodInfo TargetMethod(MethodInfo method)
            {
                if (!method.DeclaringType.IsInterface) return method;
                InterfaceMapping map = target.GetType().GetInterfaceMap(method.DeclaringType);
                return map.TargetMethods[Array.IndexOf(map.InterfaceMethods, method)];
            }
        }
    }
}
