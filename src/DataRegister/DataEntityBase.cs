namespace Garretor.DataLinkBus.DataRegister.Model
{
    /// <summary>
    /// 数据实体基类
    /// </summary>
    public abstract class DataEntityBase
    {
    }
}
