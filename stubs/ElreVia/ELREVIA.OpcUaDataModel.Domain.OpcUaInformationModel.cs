// Stand-in for `ELREVIA.OpcUaDataModel.Domain.OpcUaInformationModel`, declared from the plug-in's calls.
using _3S.ElreVia.Core.LanguageModel;

namespace ELREVIA.OpcUaDataModel.Domain.OpcUaInformationModel
{
    public interface IExpandedNodeIdConverter
    {
        string ToNodeIdFormatted(string expandedNodeIdFormatted);
    }

    public interface IInformationModelService
    {
    }

    public interface IMethodImplementationService
    {
        string GetQualifiedTypeText(IType type, IPreCompileContext3 libraryContext, IPreCompileContext3 applicationContext);
    }
}
