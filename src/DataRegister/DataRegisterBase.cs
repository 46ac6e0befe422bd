using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using Garretor.DataLinkBus.DataRegister.Model;
using Microsoft.Extensions.Logging;

namespace Garretor.DataLinkBus.DataRegister
{
    /// <summary>
    /// Shared storage of one node. Slaves send their writes to the master, which multicasts each entity
    /// back to every slot of the machines: a node's port is MultiCastPort + its slot.
    /// </summary>
    public class DataRegisterBase<T> : IDataRegister where T : DataEntityBase
    {
        private readonly IDataRegisterConfig _config;
        private readonly int _slotCount;
        private readonly bool _isMaster;
        private readonly IPEndPoint _master;
        private readonly UdpClient _client = new UdpClient();

        public DataEntityBase Data { get; private set; }

        /// <param name="slot">For the master, the number of slots; for a slave, its own slot.</param>
        public DataRegisterBase(IDataRegisterConfig config, int slot, bool isMaster, string masterIp, string localIp, ILogger logger)
        {
            _config = config;
            _slotCount = slot;
            _isMaster = isMaster;
            _master = new IPEndPoint(IPAddress.Parse(masterIp), config.MultiCastPort);
            var local = IPAddress.Parse(localIp);
            // Address reuse lets nodes simulated as several machines on one host share a port.
            _client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            if (isMaster)
            {
                _client.Client.Bind(_master);
                _client.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, local.GetAddressBytes());
            }
            else
            {
                _client.Client.Bind(new IPEndPoint(IPAddress.Any, config.MultiCastPort + slot));
                _client.JoinMulticastGroup(IPAddress.Parse(config.MultiCastAddress), local);
            }

            Task.Run(async () =>
            {
                while (true)
                {
                    var result = await _client.ReceiveAsync();
                    logger.LogInformation("Register received {Count} bytes from {Sender}", result.Buffer.Length, result.RemoteEndPoint);
                    var data = JsonSerializer.Deserialize<T>(result.Buffer);
                    if (_isMaster) Write(data);
                    else Data = data;
                }
            });
        }

        public void Write(DataEntityBase data)
        {
            var bytes = JsonSerializer.SerializeToUtf8Bytes((T)data);
            if (!_isMaster)
            {
                _client.Send(bytes, bytes.Length, _master);
                return;
            }

            Data = data;
            for (int port = _config.MultiCastPort; port < _config.MultiCastPort + _slotCount; port++)
            {
                _client.Send(bytes, bytes.Length, _config.MultiCastAddress, port);
            }
        }
    }
}
