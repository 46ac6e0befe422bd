namespace Garretor.DataLinkBus.DataFlow
{
    public interface IDataFlowGroup
    {
        /// <summary>
        /// The flow node added at this position.
        /// </summary>
        IDataFlow this[int index] { get; }
    }
}
