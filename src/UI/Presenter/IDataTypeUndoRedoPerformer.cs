/*
 * Undo/redo operations on the data type set, with entries and members addressed by an int id.
 * Removing an entry returns the entry, and through an out parameter its members, which are the
 * same types that AddEntryAndMembersToDataTypeSet takes together with an index. Adding a browser
 * node with its subtypes yields AddDataTypeResult values, which
 * RemoveDataTypeResultFromDataTypeSet accepts. Member changes cover the IEC type, the checked
 * state, the exported name and type, and the access right.
 */
using System.Collections.Generic;
using ELREVIA.IecSymbolPublishing.Domain;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Model;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
   public interface IDataTypeUndoRedoPerformer: IUndoRedoPerformer
   {
      void AddEntryAndMembersToDataTypeSet(bool bWithUpdates, UserDefDataTypeEntry entry, int iIndex,
         IEnumerable<MemberDataTypeEntry> memberEntries);
      void ChangeDataTypeEntrySymbolType(int iId, string stSymbolType);
      UserDefDataTypeEntry RemoveEntryAndMembersFromDataTypeSet(bool bWithUpdates, int iId, 
         out IEnumerable<MemberDataTypeEntry> memberEntries);

      IEnumerable<AddDataTypeResult> AddBrowserNodeIncludingSubTypesToDataTypeSet(bool bWithUpdates, IecDataTypeBrowserNode node);
      void RemoveDataTypeResultFromDataTypeSet(bool bWithUpdates, IEnumerable<AddDataTypeResult> results);

      /// <summary>
      /// Returns a MemberDataTypeEntry sequence, the same type that RemoveDataTypeMembers accepts.
      /// </summary>
      IEnumerable<MemberDataTypeEntry> AddDataTypeMembers(int iId, IEnumerable<MemberDataTypeEntry> missingMemberDataTypeEntriesToAdd);
      void RemoveDataTypeMembers(int iId, IEnumerable<MemberDataTypeEntry> memberDataTypeEntriesToRemove);

      void ChangeMemberIecType(int iId, IecTypeInfo iecType);
      void ChangeMemberChecked(bool bWithUpdates, int iId, bool bChecked);
      void ChangeMemberExportedName(int iId, string stExportedName);
      void ChangeMemberExportedType(int iId, string stExportedType);
      void ChangeMemberAccessRight(bool bWithUpdates, int iId, EAccessRight eAccessRight);

      void ChangeChecksum(int iId, uint uiChecksum);
   }
}
