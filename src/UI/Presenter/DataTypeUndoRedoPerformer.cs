/*
 * Forwards undo and redo steps for the data type set to the editor, wrapping each change in a
 * callback passed to the editor's ModifyDataTypeSet. The methods come in pairs whose results feed
 * one another. RemoveEntryAndMembersFromDataTypeSet returns what AddEntryAndMembersToDataTypeSet
 * needs to put an entry back. AddBrowserNodeIncludingSubTypesToDataTypeSet returns the results
 * that RemoveDataTypeResultFromDataTypeSet takes out again. AddDataTypeMembers returns the created
 * members that RemoveDataTypeMembers removes. The bWithUpdates flag is passed to the editor and
 * also returned from the callback.
 */
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core;
using ELREVIA.IecSymbolPublishing.Domain;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Model;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
  internal class DataTypeUndoRedoPerformer : AbstractUndoRedoPerformer, IDataTypeUndoRedoPerformer
  {
    internal DataTypeUndoRedoPerformer(IecSymbolPublishingEditor iecSymbolPublishingEditor, OnActionUndoneOrRedoneEventHandler eventHandler) : base(iecSymbolPublishingEditor, eventHandler)
    {
    }


    /// <summary>
    /// Callback that edits one member entry in place, used by the property setters below.
    /// </summary>
    private delegate void GenericDataTypeSetMemberModifyingAction(MemberDataTypeEntry entry);

    private delegate void GenericDataTypeSetModifyingAction(IecDataTypeEntry entry);


    /// <summary>
    /// Looks the entry up by id inside the callback, so the edit applies to the set the editor
    /// hands in. The callback returns whether the entry was found, so an unknown id applies no
    /// change.
    /// </summary>
    private void ModifyDataTypeSet(int iId, GenericDataTypeSetModifyingAction action)
    {
      _iecSymbolPublishingEditor.ModifyDataTypeSet(dataTypeSet =>
      {
        IecDataTypeEntry changedEntry = dataTypeSet.FindEntryById(iId);
        if (changedEntry != null)
        {
          action(changedEntry);
        }

        return changedEntry != null;
      });
    }


    /// <summary>
    /// Unlike ModifyDataTypeSet, the callback returns bWithUpdates whether or not a member with
    /// this id exists.
    /// </summary>
    private void ModifyDataTypeSetMember(bool bWithUpdates, int iId, GenericDataTypeSetMemberModifyingAction action)
    {
      _iecSymbolPublishingEditor.ModifyDataTypeSet(bWithUpdates,dataTypeSet =>
      {
        MemberDataTypeEntry changedEntry = dataTypeSet.MemberEntryFor(iId);
        if (changedEntry != null)
        {
          action(changedEntry);
        }

        return bWithUpdates;
      });
    }


    /// <summary>
    /// The entry is inserted at iIndex before its members are added.
    /// </summary>
    public void AddEntryAndMembersToDataTypeSet(bool bWithUpdates,UserDefDataTypeEntry entry,int iIndex, IEnumerable<MemberDataTypeEntry> memberEntries)
    {
      _iecSymbolPublishingEditor.ModifyDataTypeSet(bWithUpdates, dataTypeSet =>
      {
        dataTypeSet.InsertDataType(entry, iIndex);
        foreach (MemberDataTypeEntry memberEntry in memberEntries)
        {
          dataTypeSet.AddMemberEntry(memberEntry);
        }
        return bWithUpdates;
      });
    }

    public IEnumerable<AddDataTypeResult> AddBrowserNodeIncludingSubTypesToDataTypeSet(bool bWithUpdates, IecDataTypeBrowserNode node)
    {
      List<AddDataTypeResult> allResults = new List<AddDataTypeResult>();
      // The list is filled inside the callback and returned afterwards, so the caller gets every
      // result from CreateAndAddDataTypeFor. There can be several, and they can be passed to
      // RemoveDataTypeResultFromDataTypeSet.
      _iecSymbolPublishingEditor.ModifyDataTypeSet(bWithUpdates, dataTypeSet =>
      {
        allResults.AddRange(dataTypeSet.CreateAndAddDataTypeFor(node.PrecompileId, _iecSymbolPublishingEditor.APEnvironmentFacade));
        return bWithUpdates;
      });
      return allResults;
    }


    /// <summary>
    /// An out parameter cannot be assigned inside a lambda, so the results are captured in locals
    /// and copied out after the editor call. Until the callback runs they stay an empty list and
    /// null.
    /// </summary>
    public UserDefDataTypeEntry RemoveEntryAndMembersFromDataTypeSet(bool bWithUpdates, int iId, out IEnumerable<MemberDataTypeEntry> memberEntries)
    {
      List<MemberDataTypeEntry> allMembers = new List<MemberDataTypeEntry>();
      UserDefDataTypeEntry dataTypeEntryToRemove = null;
      _iecSymbolPublishingEditor.ModifyDataTypeSet(bWithUpdates, dataTypeSet =>
      {
        dataTypeEntryToRemove = dataTypeSet.FindEntryById(iId);
        // Members are read and copied to a list before the removal, because
        // RemoveDataTypeAndMembers would otherwise leave nothing to collect for the later re-add.
        allMembers = dataTypeSet.GetMemberEntriesFor(dataTypeEntryToRemove).ToList();
        dataTypeSet.RemoveDataTypeAndMembers(iId);
        return bWithUpdates;
      });
      memberEntries = allMembers;
      return dataTypeEntryToRemove;
    }

    public void RemoveDataTypeResultFromDataTypeSet(bool bWithUpdates, IEnumerable<AddDataTypeResult> results)
    {
      _iecSymbolPublishingEditor.ModifyDataTypeSet(bWithUpdates, dataTypeSet =>
      {
        foreach (AddDataTypeResult addDataTypeResult in results)
        {
          UserDefDataTypeEntry entry = null;
          // Results without an entry are skipped.
          if (addDataTypeResult.Entry != null)
          {
            // The entry is looked up again by id in the current set, so entries that are already
            // gone are skipped rather than removed twice.
            entry = dataTypeSet.FindEntryById(addDataTypeResult.Entry.Id);
            if (entry != null)
            {
              dataTypeSet.RemoveDataTypeAndMembers(entry);
            }
          }
        }
        return bWithUpdates;
      });
    }


    /// <summary>
    /// The passed entries act as templates: each gets a fresh entry from CreateMemberEntry, linked
    /// to the parent in both directions. Only the new entries are returned, so they can later go to
    /// RemoveDataTypeMembers. If the parent id is unknown, the callback returns false and the
    /// returned list is empty.
    /// </summary>
    public IEnumerable<MemberDataTypeEntry> AddDataTypeMembers(int iId, IEnumerable<MemberDataTypeEntry> missingMemberDataTypeEntriesToAdd)
    {
      List<MemberDataTypeEntry> newMemberEntries = new List<MemberDataTypeEntry>();
      _iecSymbolPublishingEditor.ModifyDataTypeSet(dataTypeSet =>
      {
        UserDefDataTypeEntry foundDataTypeEntry = dataTypeSet.FindEntryById(iId);
        if (foundDataTypeEntry != null)
        {
          foreach (MemberDataTypeEntry missingMemberDataTypeEntryToAdd in missingMemberDataTypeEntriesToAdd)
          {
            MemberDataTypeEntry entry = dataTypeSet.CreateMemberEntry(missingMemberDataTypeEntryToAdd);
            entry.ParentId = foundDataTypeEntry.Id;
            entry.Checked = missingMemberDataTypeEntryToAdd.Checked;
            newMemberEntries.Add(entry);
            dataTypeSet.AddMemberEntry(entry);
            foundDataTypeEntry.AddChildId(entry.Id);
          }
          return true;
        }
        return false;
      });
      return newMemberEntries;
    }

    /// <summary>
    /// Each member is removed from the set and its id is dropped from the parent's child ids. The
    /// callback returns false only when the parent id is unknown.
    /// </summary>
    public void RemoveDataTypeMembers(int iId, IEnumerable<MemberDataTypeEntry> memberDataTypeEntriesToRemove)
    {
      _iecSymbolPublishingEditor.ModifyDataTypeSet(dataTypeSet =>
      {
        UserDefDataTypeEntry foundDataTypeEntry = dataTypeSet.FindEntryById(iId);
        if (foundDataTypeEntry != null)
        {
          foreach (MemberDataTypeEntry memberDataTypeEntryToRemove in memberDataTypeEntriesToRemove)
          {
            dataTypeSet.RemoveDataTypeAndMembers(memberDataTypeEntryToRemove.Id);
            foundDataTypeEntry.RemoveChildId(memberDataTypeEntryToRemove.Id);
          }
          return true;
        }

        return false;
      });
    }

    public void ChangeDataTypeEntrySymbolType(int iId, string stSymbolType)
    {
      ModifyDataTypeSet(iId, dataTypeEntry =>
      {
        dataTypeEntry.SymbolType = stSymbolType;
      });
    }

    public void ChangeMemberIecType(int iId, IecTypeInfo iecType)
    {
      ModifyDataTypeSetMember(true, iId, memberDataTypeEntry =>
      {
        memberDataTypeEntry.IecType = iecType;
        // Changing the IEC type also resets the symbol type to that type's default, so any
        // exported type set earlier is replaced.
        memberDataTypeEntry.SymbolType = iecType.GetDefaultSymbolName();
      });
    }

    public void ChangeMemberChecked(bool bWithUpdates, int iId, bool bChecked)
    {
      ModifyDataTypeSetMember(bWithUpdates, iId, memberDataTypeEntry =>
      {
        memberDataTypeEntry.Checked = bChecked;
      });
    }

    public void ChangeMemberExportedName(int iId, string stExportedName)
    {
      ModifyDataTypeSetMember(true, iId, memberDataTypeEntry =>
      {
        memberDataTypeEntry.NameExported = stExportedName;
      });
    }

    public void ChangeMemberExportedType(int iId, string stExportedType)
    {
      ModifyDataTypeSetMember(true, iId, memberDataTypeEntry =>
      {
        // Writes the same SymbolType property that ChangeMemberIecType resets.
        memberDataTypeEntry.SymbolType = stExportedType;
      });
    }

    public void ChangeMemberAccessRight(bool bWithUpdates, int iId, EAccessRight eAccessRight)
    {
      ModifyDataTypeSetMember(bWithUpdates, iId, memberDataTypeEntry =>
      {
        memberDataTypeEntry.AccessRights = eAccessRight;
      });
    }

    public void ChangeChecksum(int iId, uint uiChecksum)
    {
      // Same lookup as the private ModifyDataTypeSet helper, but the entry here is typed as
      // UserDefDataTypeEntry so its Checksum can be set.
      _iecSymbolPublishingEditor.ModifyDataTypeSet(dataTypeSet =>
      {
        UserDefDataTypeEntry entry = dataTypeSet.FindEntryById(iId);
        if (entry != null)
        {
          entry.Checksum = uiChecksum;
        }

        return entry != null;
      });
    }
  }
}
