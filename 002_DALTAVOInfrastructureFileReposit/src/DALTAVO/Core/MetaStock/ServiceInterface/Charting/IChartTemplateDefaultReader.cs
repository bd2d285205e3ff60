using DALTAVO.Core.MetaStock.Model.Charting;
using DALTAVO.Core.ServicesCommon;

namespace DALTAVO.Core.MetaStock.ServiceInterface.Charting
{
    /// <summary>
    /// Reads the chart templates of the folder by path, and the built-in one.
    /// </summary>
    public interface IChartTemplateDefaultReader : IContentReader<string, ChartTemplate>
    {
    }
}
