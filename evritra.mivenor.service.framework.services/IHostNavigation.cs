namespace evritra.mivenor.service.framework.services
{
    /// <summary>
    /// 管理界面导航器服务
    /// 包含：页面跳转
    /// </summary>
    public interface IHostNavigation
    {
        /// <summary>
        /// 跳转UI
        /// </summary>
        /// <param name="pluginID">插件ID.功能ID</param>
        void SwitchTo(string pluginID);
    }
}
