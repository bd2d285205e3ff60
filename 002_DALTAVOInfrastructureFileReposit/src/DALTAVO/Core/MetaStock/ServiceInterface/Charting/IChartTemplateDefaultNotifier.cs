using DALTAVO.Core.MetaStock.Model.Charting;
using DALTAVO.Core.ServicesCommon;

namespace DALTAVO.Core.MetaStock.ServiceInterface.Charting
{
    /// <summary>
    /// Tells when chart templates appear in the folder or leave it.
    /// </summary>
    public interface IChartTemplateDefaultNotifier : IContentNotifier<ChartTemplate>
    {
    }
}
