using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace Garretor.DataLinkBus.DataFlow
{
    public class DataFlowGroupBase : IDataFlowGroup
    {
        private readonly List<DataFlowNode> _nodes = new List<DataFlowNode>();

        public IDataFlow this[int index] => _nodes[index];

        public void AddFlowNode(IDataFlowConfig config, string name, int nodeId, string masterIp, string localIp, string slaveIp, ILogger logger)
        {
            var node = new DataFlowNode(config, name, nodeId, masterIp, localIp, slaveIp, logger);
            // A downstream neighbour on the same IP is the next group member, added right after.
            if (_nodes.Count > 0) _nodes[_nodes.Count - 1].Next = node;
            _nodes.Add(node);
        }
    }
}
