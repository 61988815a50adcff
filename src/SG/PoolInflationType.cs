namespace SG
{
    /// <summary>
    /// 对象池扩容方式
    /// </summary>
    public enum PoolInflationType
    {
        /// <summary>
        /// 每次加一
        /// </summary>
        INCREMENT,
        /// <summary>
        /// 容量翻倍
        /// </summary>
        DOUBLE
    }
}
