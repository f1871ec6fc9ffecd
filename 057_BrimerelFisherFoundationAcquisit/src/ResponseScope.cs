using System;
using System.ServiceModel;

namespace BrimerelFisher.Foundation.Acquisition
{
    public class ResponseScope<T> : IDisposable where T : class
    {
        // ReSharper disable InconsistentNaming
        private readonly OperationContextScope _scope;

        public readonly T Response;
        // ReSharper restore InconsistentNaming

        public ResponseScope() : this(NetMsmqBindingHelper.DefaultBinding)
        {
        }

        public ResponseScope(System.ServiceModel.Channels.Binding binding)
        {
            ResponseContext currentResponseContext = ResponseContext.Current;
            EndpointAddress responseAddress = new EndpointAddress(currentResponseContext.ResponseAddress);
            ChannelFactory<T> factory = new ChannelFactory<T>(binding, responseAddress);
            Response = factory.CreateChannel();
            if (Response == null)
            {
                throw new NullReferenceException("NULL Response");
            }

            _scope = new OperationContextScope((IContextChannel)Response);
            ResponseContext.Current = currentResponseContext;
        }

        public void Dispose()
        {
            if (Response is IDisposable)
            {
                ((IDisposable)Response).Dispose();
            }
            _scope.Dispose();
        }
    }
}
