namespace Garretor.DataLinkBus.DataRegister
{
    public interface IDataRegisterConfig
    {
        /// <summary>
        /// 组播IP地址
        /// </summary>
        string MultiCastAddress { get; }

        /// <summary>
        /// 组播端口号
        /// </summary>
        int MultiCastPort { get; }
    }
}
