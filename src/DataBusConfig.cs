/*
 * Holds the node list, the multicast address and port, and the point-to-point port, and implements
 * both config interfaces so one object can be passed to the data register and to each flow node.
 */
using Garretor.DataLinkBus.DataFlow;
using Garretor.DataLinkBus.DataRegister;
using System.Collections.Generic;

namespace Garretor.DataLinkBus.Core
{
    public class DataBusConfig : IDataRegisterConfig, IDataFlowConfig
    {
        /// <summary>
        /// 所有节点信息列表
        /// </summary>
        public List<NodeInfo> Nodes { get; set; }

        /// <summary>
        /// 组播IP地址
        /// </summary>
        public string MultiCastAddress { get; set; }

        /// <summary>
        /// 组播端口号
        /// </summary>
        public int MultiCastPort { get; set; }

        /// <summary>
        /// 点对点通讯端口号
        /// </summary>
        public int MultiChainPort { get; set; }
    }
}
