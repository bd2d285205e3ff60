using DALTAVO.Core.MetaStock.Model.ExpertAdvisor;
using DALTAVO.Core.ServicesCommon;

namespace DALTAVO.Core.MetaStock.ServiceInterface.ExpertAdvisor
{
    /// <summary>
    /// Reads the expert advisors by key.
    /// </summary>
    public interface IExpertContentReader : IContentReader<ushort, ExpertInfo>
    {
    }
}
