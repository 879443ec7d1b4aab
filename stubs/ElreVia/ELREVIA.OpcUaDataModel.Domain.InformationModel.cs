// Stand-in for `ELREVIA.OpcUaDataModel.Domain.InformationModel`, declared from the plug-in's calls.

namespace ELREVIA.OpcUaDataModel.Domain.InformationModel
{
    // Names in the language model generated for a NodeSet.
    public interface INodeSetLanguageModelInformation
    {
        string GvlName { get; }

        string FragmentDescriptionVarName { get; }
    }
}
