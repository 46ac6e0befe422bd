/*
 * Builds this node's data register and its data flow chain from a shared list of node entries. The
 * constructor finds the entry marked as current. InitDataRegister<T> and InitDataFlow read that
 * entry and store their results in static properties, so each call replaces what an earlier bus
 * set. Both return the bus so the calls can be chained.
 */
using System.Linq;
using Garretor.Logging;
using Microsoft.Extensions.Logging;
using Garretor.DataLinkBus.DataFlow;
using Garretor.DataLinkBus.DataRegister;
using Garretor.DataLinkBus.DataRegister.Model;

namespace Garretor.DataLinkBus.Core
{
    public class DataBus
    {
        private readonly ILogger _logger;
        private DataBusConfig _config;
        /// <summary>
        /// First entry with IsCurrent set; both Init methods dereference it, so the list must mark
        /// one entry as current.
        /// </summary>
        private readonly NodeInfo currentNodeConfig;

        /// <summary>
        /// 数据采集
        /// </summary>
        public static IDataRegister DataRegister { get; private set; }

        /// <summary>
        /// 数据流
        /// </summary>
        public static IDataFlow DataFlow => DataFlowFactory[0];

        /// <summary>
        /// 数据流工厂
        /// </summary>
        public static IDataFlowGroup DataFlowFactory { get; private set; }

        /// <summary>
        /// 当前节点ID
        /// </summary>
        public static int NodeID { get; private set; }

        /// <summary>
        /// 当前节点名称
        /// </summary>
        public static string NodeName { get; private set; }

        public DataBus(DataBusConfig config)
        {
            _logger = LoggerFactory.Instance.CreateLogger<DataBus>();

            _config = config;
            currentNodeConfig = config.Nodes.FirstOrDefault(x => x.IsCurrent);
        }

        public DataBus InitDataRegister<T>() where T : DataEntityBase
        {
            if (currentNodeConfig.IsMaster)
            {
                // Master: nodes are grouped by IP and the size of the largest group is passed on;
                // for IPs A, A, B this is 2. The master's own IP is used as both master and local
                // address.
                var group = _config.Nodes.GroupBy(x => x.IP).OrderByDescending(x => x.Count()).FirstOrDefault();
                NodeID = currentNodeConfig.NodeId;
                NodeName = currentNodeConfig.Name;
                DataRegister = new DataRegisterBase<T>(_config, group.Count(), currentNodeConfig.IsMaster, currentNodeConfig.IP, currentNodeConfig.IP, _logger);
            }
            else
            {
                //当前节点为从
                var masterNode = _config.Nodes.FirstOrDefault(x => x.IsMaster);
                // Slave: counts the same-IP nodes that come before this one in NodeId order, with
                // a master on this IP counted once up front. For same-IP IDs 1 (master), 2, 3
                // (current) it ends at 2; for IDs 4, 5 (current) with no master it ends at 1.
                int currentRelativeID = 0;
                var list = _config.Nodes.FindAll(x => x.IP == currentNodeConfig.IP).OrderBy(x => x.NodeId);
                if (list.FirstOrDefault(x => x.IsMaster) != null) currentRelativeID = 1;
                foreach (var node in list)
                {
                    if (node.IsCurrent) break;
                    if (node.IsMaster) continue;
                    currentRelativeID++;
                }

                NodeID = currentNodeConfig.NodeId;
                NodeName = currentNodeConfig.Name;
                // A node flagged IsMaster must exist somewhere in the list, since its IP is read
                // here.
                DataRegister = new DataRegisterBase<T>(_config, currentRelativeID, currentNodeConfig.IsMaster, masterNode.IP, currentNodeConfig.IP, _logger);
            }

            return this;
        }

        public DataBus InitDataFlow()
        {
            // The group is static and created only once, so repeated calls add their flow nodes to
            // the same group; DataFlow reads index 0 of it.
            if (DataFlowFactory == null) DataFlowFactory = new DataFlowGroupBase();
            string masterIp = string.Empty;
            string groupName = currentNodeConfig.Group;
            NodeID = currentNodeConfig.NodeId;
            // Entries are visited in list order, and that order decides which neighbours each flow
            // node gets.
            for (int index = 0; index < _config.Nodes.Count; index++)
            {
                if (currentNodeConfig.NodeId != _config.Nodes[index].NodeId)
                {
                    // Besides the current node, only nodes that share its non-blank group are
                    // added.
                    if (string.IsNullOrWhiteSpace(groupName) || groupName != _config.Nodes[index].Group) continue;
                }
                if (index > 0)
                {
                    // A grouped neighbour stands for its whole group through the first member with
                    // a non-blank IP. For A (IP1), B (group G, no IP), C (group G, IP2), D (IP3),
                    // D's predecessor C yields IP2, and A's successor B also yields IP2.
                    if (!string.IsNullOrWhiteSpace(_config.Nodes[index - 1].Group))
                    {
                        var node = _config.Nodes.FirstOrDefault(x => x.Group == _config.Nodes[index - 1].Group && !string.IsNullOrWhiteSpace(x.IP));
                        masterIp = node.IP;
                    }
                    else
                    {
                        masterIp = _config.Nodes[index - 1].IP;
                    }
                }
                string slaveIp = string.Empty;
                // The last entry has no successor, so its slave IP stays empty.
                if (index < _config.Nodes.Count - 1)
                {
                    if (!string.IsNullOrWhiteSpace(_config.Nodes[index + 1].Group))
                    {
                        var node = _config.Nodes.FirstOrDefault(x => x.Group == _config.Nodes[index + 1].Group && !string.IsNullOrWhiteSpace(x.IP));
                        slaveIp = node.IP;
                    }
                    else
                    {
                        slaveIp = _config.Nodes[index + 1].IP;
                    }
                }
                ((DataFlowGroupBase)DataFlowFactory).AddFlowNode(_config, _config.Nodes[index].Name, _config.Nodes[index].NodeId, masterIp, currentNodeConfig.IP, slaveIp, _logger);
            }

            return this;
        }
    }
}
