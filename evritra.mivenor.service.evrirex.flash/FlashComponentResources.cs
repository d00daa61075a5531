/*
 * Loads one theme resource dictionary from a relative pack URI the first time SingleInstance is
 * read, then hands out that same instance. Callers merge its ResourceDictionary into application
 * resources or look up single entries through GetResource.
 */
using System;
using System.Linq;
using System.Windows;

namespace evritra.mivenor.service.evrirex.flash
{
    /// <summary>
    /// 组件资源类，当前组件依赖外部的相关样式资料，注意添加。
    /// </summary>
    public class FlashComponentResources
    {
        private FlashComponentResources()
        {
            ResourceDictionary = new ResourceDictionary();
            // Setting Source loads and parses the XAML immediately, so a missing or malformed
            // theme file throws on the first SingleInstance access.
            ResourceDictionary.Source = new Uri("/evritra.mivenor.service.evrirex.flash;component/Themes/Gerneric.xaml", UriKind.Relative);
        }
        /// <summary>
        /// 静态变量
        /// </summary>
        private static FlashComponentResources _singleInstance = null;
        /// <summary>
        /// 静态属性
        /// </summary>
        public static FlashComponentResources SingleInstance
        {
            get
            {
                if (_singleInstance == null)
                {
                    _singleInstance = new FlashComponentResources();
                }
                return FlashComponentResources._singleInstance;
            }
        }
        /// <summary>
        /// 资源词典
        /// </summary>
        public ResourceDictionary ResourceDictionary { get; private set; }

        /// <summary>
        /// 根据关键词获取样式
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Object GetResource(Object key)
        {
            // An absent key yields null, so callers must treat null as not found.
            if (ResourceDictionary.Contains(key))
            {
                return ResourceDictionary[key];
            }

            return null;
        }
    }
}
