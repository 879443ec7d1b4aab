namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.DataType
{
    using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
    using ELREVIA.IecSymbolPublishing.UI.Model;
    using ELREVIA.IecSymbolPublishing.UI.Presenter;

    /// <summary> Interface for synchronisation. </summary>
    public interface IMemberSynchronization : IDataTypeSetSynchronization
    {
        /// <summary>
        /// Gets the affected member name of the synchronization.
        /// </summary>
        string AffectedMemberName { get; }

        /// <summary>
        /// Performs the synchronization on a data type entry.
        /// </summary>
        /// <param name="dataTypeSet">The set of data types the data type entry belongs to.</param>
        /// <param name="dataTypeEntry">The data type entry that should be synchronized.</param>
        void PerformSynchronization(IecDataTypeSet dataTypeSet, UserDefDataTypeEntry dataTypeEntry);

        /// <summary>
        /// Returns whether the synchronization was performed.
        /// </summary>
        bool Performed { get; }

        /// <summary>
        /// Returns the member data type entry that should added or null (oriented on the annotations of the comment of the data type set).
        /// </summary>
        /// <returns>The member data type entry that should added(oriented on the annotations of the comment of the data type set) or null if no member data type entry shoud be added.</returns>
        MemberDataTypeEntry MemberDataTypeEntryToAdd { get; }

        /// <summary>
        /// Returns the member data type entry that should removed or null (oriented on the annotations of the comment of the data type set).
        /// </summary>
        /// <returns>The member data type entry that should removed(oriented on the annotations of the comment of the data type set) or null if no member data type entry shoud be removed.</returns>
        MemberDataTypeEntry MemberDataTypeEntryToRemove { get; }

        /// <summary>
        /// Creates a <see cref="VariableMappingNode"/> for a member.
        /// </summary>
        /// <param name="dataTypeSet">The IecDataTypeSet that encloses the member.</param>
        /// <param name="apEnvironmentFacade">Thr facade to the APEnvironment.</param>
        /// <returns>The member which was created.</returns>
        VariableMappingNode CreateMemberNode(IecDataTypeSet dataTypeSet, IAPEnvironmentFacade apEnvironmentFacade);
    }
}
