using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using evritra.mivenor.service.evrirex.rescue.Entity.Contract;
using evritra.mivenor.service.evrirex.rescue.ServiceProxy;

namespace evritra.mivenor.service.evrirex.rescue.Business
{
    /// <summary>
    /// The tips of the parameter steps, loaded once from the web service and kept by key.
    /// </summary>
    public class StepTipsResource
    {
        private static readonly StepTipsResource instance = new StepTipsResource();
        private readonly object locker = new object();
        private Dictionary<string, StepTipsResponseModel> tips;
        private Task loading;

        public static StepTipsResource SingleInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// The tips of the key when they are loaded already; else null, and the callback gets
        /// them once they are.
        /// </summary>
        public StepTipsResponseModel BeginLoad(string key, Action<string, StepTipsResponseModel> callback)
        {
            lock (locker)
            {
                // Once loaded, answers come from memory and the web service is never called again.
                if (tips != null)
                {
                    StepTipsResponseModel found;
                    // A null key is read as the empty key, the same way Load stores items whose
                    // Key is null.
                    return tips.TryGetValue(key ?? string.Empty, out found) ? found : null;
                }
                // Only one load runs at a time; callers arriving meanwhile share it.
                if (loading == null)
                {
                    loading = Task.Run(() => Load());
                }
                // Each waiting caller gets its own continuation. It receives null when the load
                // failed or the key is unknown.
                loading.ContinueWith(t =>
                {
                    StepTipsResponseModel found = null;
                    lock (locker)
                    {
                        if (tips != null)
                        {
                            tips.TryGetValue(key ?? string.Empty, out found);
                        }
                    }
                    // Called outside the lock, so a slow callback does not hold up other callers.
                    callback(key, found);
                });
                return null;
            }
        }

        private void Load()
        {
            // The network call runs outside the lock.
            List<StepTipsResponseModel> loaded = WebServiceProxy.SingleInstance.GetStepTips();
            lock (locker)
            {
                if (loaded == null)
                {
                    // Clearing the task lets the next BeginLoad try again; callers already waiting
                    // receive null.
                    loading = null;
                    return;
                }
                // Built under the lock, so readers never see a half-filled dictionary. For
                // duplicate keys the last item wins.
                tips = new Dictionary<string, StepTipsResponseModel>();
                foreach (StepTipsResponseModel item in loaded)
                {
                    tips[item.Key ?? string.Empty] = item;
                }
            }
        }
    }
}
