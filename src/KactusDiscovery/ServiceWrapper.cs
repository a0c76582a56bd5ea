namespace KactusDiscovery
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Description;

    /// <summary>
    /// Creates a channel of the service contract T to net.tcp://{valueA}/{valueB}, where valueA is
    /// the server's host[:port] and valueB the service's name. The contract requires sessions, so
    /// the binding is NetTcpBinding without security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            KnownTypesSerializer.Apply(factory.Endpoint);
            Channel = (T)new TransportErrors(factory.CreateChannel()).GetTransparentProxy();
        }

        /// <summary>
        /// Passes every call to the WCF channel. Mono lets a broken connection surface as an
        /// IOException, where WCF reports a CommunicationException; this raises the latter.
        /// </summary>
        private class TransportErrors : RealProxy, IRemotingTypeInfo
        {
            private readonly T channel;

            public TransportErrors(T channel) : base(typeof(T))
            {
                this.channel = channel;
            }

            public string TypeName { get; set; }

            public bool CanCastTo(Type fromType, object o)
            {
                return fromType.IsInstanceOfType(channel);
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                object[] args = call.Args;
                try
                {
                    object result = call.MethodBase.Invoke(channel, args);
                    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException ex)
                {
                    Exception error = ex.InnerException;
                    if (error is IOException) { error = new CommunicationException(error.Message, error); }
                    return new ReturnMessage(error, call);
                }
            }
        }
    }

    /// <summary>
    /// Mono's formatter hands an operation's [ServiceKnownType] types to the serializer only for
    /// asynchronous operations, so an object[] carried in an object fails. This serializer
    /// behavior passes each operation's own known types. Client and service endpoints both use it.
    /// </summary>
    public class KnownTypesSerializer : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operation;

        private KnownTypesSerializer(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, operation.KnownTypes);
        }

        public static void Apply(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesSerializer(operation));
            }
        }
    }
}
