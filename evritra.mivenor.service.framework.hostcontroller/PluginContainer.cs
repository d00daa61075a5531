/*
 * Loads plugins with MEF: each Load adds the plugin's directory to one shared catalog, recomposes
 * this object so the Plugins import is refilled, then picks the export whose metadata id matches
 * and wraps it. Directories build up across calls, so later loads also see earlier ones.
 */
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.framework.services;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

namespace evritra.mivenor.service.framework.hostcontroller
{
    public class PluginContainer
    {
        private AggregateCatalog mCatalog;
        private CompositionContainer mContainer;

        /// <summary>
        /// Recomposition lets later ComposeParts calls replace this set after new catalogs are
        /// added.
        /// </summary>
        [ImportMany(typeof(IPlugin), AllowRecomposition = true)]
        private IEnumerable<Lazy<IPlugin, IPluginMetadata>> Plugins
        {
            get;
            set;
        }

        public PluginContainer()
        {
            mCatalog = new AggregateCatalog();
            mContainer = new CompositionContainer(mCatalog);
        }

        public Plugin Load(PluginInfo pluginInfo)
        {
            mCatalog.Catalogs.Add(new DirectoryCatalog(pluginInfo.PluginDir));
            this.mContainer.ComposeParts(this);

            IPlugin plugin = GetPlugin(pluginInfo.PluginID);

            if (plugin != null)
            {
                return new Plugin(pluginInfo, plugin);
            }
            else
            {
                // No export matched the id, so the caller gets null rather than an exception.
                return null;
            }
        }

        private IPlugin GetPlugin(String pluginId)
        {
            if (Plugins == null)
            {
                return null;
            }
            // The first export whose id matches wins.
            foreach (Lazy<IPlugin, IPluginMetadata> pl in this.Plugins)
            {
                if (pluginId.Equals(pl.Metadata.PluginId))
                {
                    // Value creates the plugin instance only now, and only for the matching
                    // export.
                    return pl.Value;
                }
            }
            return null;
        }
    }
}
