namespace KactusDiscovery
{
    using System;
    using System.Collections.Generic;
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
            Channel = factory.CreateChannel();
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
