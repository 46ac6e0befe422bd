using Garretor.DataLinkBus.DataRegister.Model;

namespace Garretor.DataLinkBus.DataRegister
{
    public interface IDataRegister
    {
        /// <summary>
        /// The latest shared entity; null until one arrives.
        /// </summary>
        DataEntityBase Data { get; }

        /// <summary>
        /// Shares the entity with every node through the master.
        /// </summary>
        void Write(DataEntityBase data);
    }
}
