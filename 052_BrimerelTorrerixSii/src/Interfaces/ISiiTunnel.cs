/*
 * A disposable request channel: open it on an instrument Uri, post string requests, and get
 * replies through the ReceivedResponse event.
 */
using System;

namespace Brimerel.Torrerix.Sii.Interfaces
{
    public interface ISiiTunnel : IDisposable
    {
        void Open(Uri instrumentUri);

        void Close();

        bool IsOpen { get; }

        void PostRequest(string request);

        event EventHandler<ReceivedResponseEventArgs> ReceivedResponse;
    }
}
