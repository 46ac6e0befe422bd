using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Garretor.DataLinkBus.DataFlow
{
    /// <summary>
    /// One node of the chain: receives from its upstream neighbour and sends to its downstream one over
    /// UDP on MultiChainPort, or hands data straight to the next group member on the same IP.
    /// </summary>
    internal class DataFlowNode : IDataFlow
    {
        private readonly UdpClient _client;
        private readonly string _localIp;
        private readonly string _slaveIp;
        private readonly int _port;

        internal DataFlowNode Next { get; set; }

        public event Action<byte[]> Received;

        public DataFlowNode(IDataFlowConfig config, string name, int nodeId, string masterIp, string localIp, string slaveIp, ILogger logger)
        {
            _localIp = localIp;
            _slaveIp = slaveIp;
            _port = config.MultiChainPort;
            // An upstream neighbour on the same IP hands its data over directly.
            if (masterIp == localIp)
            {
                _client = new UdpClient();
                return;
            }

            _client = new UdpClient(new IPEndPoint(IPAddress.Parse(localIp), _port));
            Task.Run(async () =>
            {
                while (true)
                {
                    var result = await _client.ReceiveAsync();
                    logger.LogInformation("Flow node {NodeId} {Name} received {Count} bytes", nodeId, name, result.Buffer.Length);
                    Received?.Invoke(result.Buffer);
                }
            });
        }

        public void Send(byte[] data)
        {
            if (string.IsNullOrWhiteSpace(_slaveIp)) return;
            if (_slaveIp == _localIp) Next?.Received?.Invoke(data);
            else _client.Send(data, data.Length, _slaveIp, _port);
        }
    }
}
