namespace Garretor.DataLinkBus.Core
{
    /// <summary>
    /// One entry in the node list. Exactly one entry should set IsCurrent; the master is the first
    /// entry with IsMaster set.
    /// </summary>
    public class NodeInfo
    {
        /// <summary>
        /// 节点序号
        /// </summary>
        public int NodeId { get; set; }

        /// <summary>
        /// 节点名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// IP
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// 分组名称
        /// </summary>
        public string Group { get; set; } = string.Empty;

        /// <summary>
        /// 是否为当前节点
        /// </summary>
        public bool IsCurrent { get; set; }

        /// <summary>
        /// 是否为主控
        /// </summary>
        public bool IsMaster { get; set; }
    }
}
