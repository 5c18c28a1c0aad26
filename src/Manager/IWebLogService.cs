using WebLogWrapper;


namespace TunesCare.Manager
{
    /// <summary>
    /// 用户统计服务，使用用户的机器信息和GUID进行使用统计和防黑名单操作。
    /// 所有的统计都是匿名操作，代号等同于黑名单服务中的Code码，若为0，则表示这段统计信息是与日志无关的，
    /// 数据库后台会将这个代号的所有记录单独保存；若不为0，则表示这是某一个错误日志的统计信息，数据库会将这
    /// 个ID的日志更新进去，使这个日志可以多次出现。
    /// </summary>
    public interface IWebLogService
    {
        /// <summary>
        /// 向服务器记录一条无结果的使用记录
        /// </summary>
        /// <param name="code">代表本条记录的名称的属性ID</param>
        /// <returns>失败相应类型的错误码, 成功返回1</returns>
        int WriteWebLogWithoutResult(object code);
        /// <summary>
        /// 向服务器记录一条使用记录，这条记录的完成需要依赖用户输入的信息，使用GUID在统计服务器
        /// 进行查找来确定，并且只在记录成功之后才会显示出结果。
        /// </summary>
        /// <param name="code">代表本条记录的名称的属性ID</param>
        /// <param name="email">用户GUID所需要的Email信息</param>
        /// <returns>失败相应类型的错误码，大于0时代表成功，其值为黑名单服务器的查询结果，0代表未黑名单，大于0代表在黑名单</returns>
        int WriteWebLogWithResult(object code, string email);
        /// <summary>
        /// 向服务器记录一条使用记录，这条记录的完成不需要依赖用户输入的信息，使用GUID在统计服务器
        /// 进行查找来确定，并且只在记录成功之后才会显示出结果。
        /// </summary>
        /// <param name="code">代表本条记录的名称的属性ID</param>
        /// <returns>失败相应类型的错误码，大于0时代表成功，其值为黑名单服务器的查询结果，0代表未黑名单，大于0代表在黑名单</returns>
        int WriteWebLogWithResult(object code);
        /// <summary>
        /// 获取产品ID
        /// </summary>
        /// <returns>返回产品ID</returns>
        int GetProductID();
        /// <summary>
        /// 获取用户的GUID
        /// </summary>
        /// <returns>返回用户GUID</returns>
        string GetUserGUID();
        /// <summary>
        /// 获取用户的ID
        /// </summary>
        /// <returns>返回用户ID</returns>
        string GetUserID();
        /// <summary>
        /// 检查给定名字是否是黑名单
        /// </summary>
        /// <param name="productID">产品ID</param>
        /// <param name="name">待检测名字</param>
        /// <returns>若为黑名单返回true，反之返回false</returns>
        bool CheckBlackList(int productID, string name);
    }
}
