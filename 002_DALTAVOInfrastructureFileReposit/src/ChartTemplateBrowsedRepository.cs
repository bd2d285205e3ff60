/*
 * Keeps an in-memory map of chart templates by key and raises ContentUpdated after each Save. One
 * lock guards every read and write. Save checks whether the key already exists and stores the item
 * under that same lock. It then reports a single-item Add or Update.
 */
using DALTAVO.Core.MetaStock.Model.Charting;
using DALTAVO.Core.MetaStock.Model.Common;
using System;
using System.Collections.Generic;
using System.Linq;

using DALTAVO.Core.MetaStock.ServiceInterface.Charting;
using DALTAVO.Core.ServicesCommon;

namespace DALTAVO.Infrastructure.FileRepository
{
   public class ChartTemplateBrowsedRepository : IChartTemplateBrowsedReader, IChartTemplateBrowsedWriter, IChartTemplateBrowsedNotifier
   {  
        /// <summary>
        /// Keys compare case-insensitively, so saving "Trend" after "trend" replaces the entry and
        /// is reported as an Update.
        /// </summary>
        Dictionary<string , ChartTemplate> chartTemplateBrowsedCache = new Dictionary<string, ChartTemplate>(StringComparer.InvariantCultureIgnoreCase);
        object lockObj = new object();
        public IEnumerable<ChartTemplate> GetAllContent()
        {
            lock (lockObj)
            {
                // The values are copied into an array so callers can enumerate them after the lock
                // is released.
                return chartTemplateBrowsedCache.Values.ToArray();
            }
        }

        public ChartTemplate GetContent(string key)
        {
            lock(lockObj)
            {
                // A missing key makes the indexer throw KeyNotFoundException.
                return  chartTemplateBrowsedCache[key];
            }
        }

        public void Save(ChartTemplate item)
        {
            bool isUpdate = false;
            lock(lockObj)
            {
                if(chartTemplateBrowsedCache.ContainsKey(item.Key))
                {
                    isUpdate = true;
                }

                chartTemplateBrowsedCache[item.Key] = item;
                
            }

            IEnumerable < ChartTemplate > changedItems = new ChartTemplate[1] { item};

            // Listeners are called after the lock is released, so a slow handler does not hold up
            // other readers or writers.
            if (isUpdate)
            {
                OnContentUpdated(new ContentChangedEventArgs<ChartTemplate>(changedItems, ContentChangeType.Update));
            }
            else
            {
                OnContentUpdated(new ContentChangedEventArgs<ChartTemplate>(changedItems, ContentChangeType.Add));
            }      
        }

        public event EventHandler<ContentChangedEventArgs<ChartTemplate>> ContentUpdated;

        protected virtual void OnContentUpdated(ContentChangedEventArgs<ChartTemplate> e)
        {
            EventHandler<ContentChangedEventArgs<ChartTemplate>> handler = ContentUpdated;
            handler?.Invoke(this, e);
        }
    }
}
