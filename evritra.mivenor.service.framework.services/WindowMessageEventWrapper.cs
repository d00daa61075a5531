/*
 * Rebroadcasts window messages to subscribers of WindowMessageGenerated. As a MarshalByRefObject,
 * it can be handed across an application domain boundary, so calls from there raise the event
 * locally.
 */
using System;
using evritra.mivenor.service.framework.socket;

namespace evritra.mivenor.service.framework.services
{
    /// <summary>
    /// 事件包装类
    /// </summary>
    public class WindowMessageEventWrapper : MarshalByRefObject
    {
        /// <summary>
        /// 页面消息事件
        /// </summary>
        public event EventHandler<WindowMessageGeneratedEventArgs> WindowMessageGenerated;

        /// <summary>
        /// 窗体消息事件广播
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnWindowMessageGenerated(object sender, WindowMessageGeneratedEventArgs e)
        {
            // Without subscribers, the message is silently dropped.
            if (WindowMessageGenerated != null)
            {
                WindowMessageGenerated(sender, e);
            }
        }

        /// <summary>
        /// 初始化生存器
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {
            // A null lease means the remoting lifetime never expires, so the wrapper stays
            // connected.
            return null;
        }
    }
}
