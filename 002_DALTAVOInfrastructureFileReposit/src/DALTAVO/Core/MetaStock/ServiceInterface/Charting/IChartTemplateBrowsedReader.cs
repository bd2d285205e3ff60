using DALTAVO.Core.MetaStock.Model.Charting;
using DALTAVO.Core.ServicesCommon;

namespace DALTAVO.Core.MetaStock.ServiceInterface.Charting
{
    /// <summary>
    /// Reads the browsed chart templates by path.
    /// </summary>
    public interface IChartTemplateBrowsedReader : IContentReader<string, ChartTemplate>
    {
    }
}
