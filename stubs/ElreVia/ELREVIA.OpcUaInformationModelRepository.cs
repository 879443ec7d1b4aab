// Stand-in for `ELREVIA.OpcUaInformationModelRepository`, declared from the plug-in's calls.
using System;
using System.IO;

namespace ELREVIA.OpcUaInformationModelRepository
{
    public interface IOpcUaInformationModelIdentification
    {
        string ModelUri { get; }

        string Publisher { get; }

        DateTime PublicationDate { get; }

        string DisplayName { get; }

        string Alias { get; set; }
    }

    // A model found in the repository.
    public interface IOpcUaInformationModel
    {
        IOpcUaInformationModelIdentification Identification { get; }
    }

    public interface IRepositorySource
    {
    }

    public interface IOpcUaInformationModelRepository
    {
        // Null when the repository holds no such model.
        IOpcUaInformationModel FindInformationModel(IOpcUaInformationModelIdentification identification, out IRepositorySource source);

        // The NodeSet2 XML of the model.
        Stream GetInformationModelContent(IRepositorySource source, IOpcUaInformationModelIdentification identification);
    }
}
