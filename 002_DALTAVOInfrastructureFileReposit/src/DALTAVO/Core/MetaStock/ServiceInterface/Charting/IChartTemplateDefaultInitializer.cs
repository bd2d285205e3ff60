using DALTAVO.Core.MetaStock.Model.Charting;
using DALTAVO.Core.ServicesCommon;

namespace DALTAVO.Core.MetaStock.ServiceInterface.Charting
{
    /// <summary>
    /// Starts the folder of chart templates.
    /// </summary>
    public interface IChartTemplateDefaultInitializer : IContentInitializer<ChartTemplate>
    {
    }
}
