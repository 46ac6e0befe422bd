using System;

namespace Garretor.DataLinkBus.DataFlow
{
    public interface IDataFlow
    {
        /// <summary>
        /// Sends data to the downstream neighbour.
        /// </summary>
        void Send(byte[] data);

        /// <summary>
        /// Raised with data from the upstream neighbour.
        /// </summary>
        event Action<byte[]> Received;
    }
}
