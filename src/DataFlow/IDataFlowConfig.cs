/*
 * Supplies the UDP port that flow nodes bind and send to.
 */
namespace Garretor.DataLinkBus.DataFlow
{
    public interface IDataFlowConfig
    {
        /// <summary>
        /// 点对点通讯端口号
        /// </summary>
        int MultiChainPort { get; }
    }
}
