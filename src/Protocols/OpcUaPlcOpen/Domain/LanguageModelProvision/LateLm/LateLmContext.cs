using                                                                                              System;
using                                                                                              ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using                                                                                              ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using                                                                                              _3S.ElreVia.Core.LanguageModel;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm
{
    /// <summary>
    /// Provides information and data required for the late LM provision process.
    /// </summary>
    public class LateLmContext
    {
        /// <summary>
        /// Gets the guid value of the application, whose data type and variable information are in the symbol config object.
        /// </summary>
        public Guid ApplicationGuid { get; internal set; }

        /// <summary>
        /// Gets the name of the LM which is a concatenation of host name and the application file path within the project.
        /// </summary>
        public string LmBaseName { get; internal set; }

        /// <summary>
        /// Gets a set of IEC symbols of symbol configuration object.
        /// </summary>
        public IecSymbolSet IecSymbolSet { get; internal set; }

        /// <summary>
        /// Gets the set of data types of symbol configuration object.
        /// </summary>
        public IecDataTypeSet IecDataTypeSet { get; internal set; }

        /// <summary>
        /// Gets the compiled application set required for the type system.
        /// </summary>
        public ILMCompiledApplicationSet CompiledSet { get; internal set; }
    }
}
