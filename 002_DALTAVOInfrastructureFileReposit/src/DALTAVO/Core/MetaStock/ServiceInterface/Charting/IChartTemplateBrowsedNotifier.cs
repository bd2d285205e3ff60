using DALTAVO.Core.MetaStock.Model.Charting;
using DALTAVO.Core.ServicesCommon;

namespace DALTAVO.Core.MetaStock.ServiceInterface.Charting
{
    /// <summary>
    /// Tells when browsed chart templates change.
    /// </summary>
    public interface IChartTemplateBrowsedNotifier : IContentNotifier<ChartTemplate>
    {
    }
}
