using DALTAVO.Core.MetaStock.Model.Charting;
using DALTAVO.Core.ServicesCommon;

namespace DALTAVO.Core.MetaStock.ServiceInterface.Charting
{
    /// <summary>
    /// Saves browsed chart templates.
    /// </summary>
    public interface IChartTemplateBrowsedWriter : IContentWriter<ChartTemplate>
    {
    }
}
