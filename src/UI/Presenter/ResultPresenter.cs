/*
 * Builds the result view's table of published tags. The symbol collector supplies the symbols,
 * which are wrapped recursively into result nodes as a tree or a flat list. Alarm groups are added
 * as extra nodes, and their alarms count toward the exported total. Switching the presentation
 * style rebuilds the whole table. The presenter also forwards data type set navigation and starts
 * code generation for the parent application.
 */
using System.Collections.Generic;
using ELREVIA.IecSymbolPublishing.UI.Model;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Commands;
using ELREVIA.IecSymbolPublishing.Domain.AlarmGroupEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Presenter.Navigation;
using ELREVIA.IecSymbolPublishing.Domain.SymbolCounting;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.View;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
  internal partial class ResultPresenter : IResultViewListener, IViewListenerSupportsNavigation
  {
    private readonly IecSymbolPublishingEditor _iecSymbolPublishingEditor;


    private readonly IResultModelListener _resultModelListener;
    /// <summary>
    /// Chooses between the collector's root tree and its flattened symbol list when the table is
    /// built.
    /// </summary>
    private bool _bFlatList = false;


    internal ResultPresenter(IResultModelListener view, IecSymbolPublishingEditor iecSymbolPublishingEditor)
    {
      _resultModelListener = view;
      _iecSymbolPublishingEditor = iecSymbolPublishingEditor;
    }

    /// <summary>
    /// Shows the tags the symbol set publishes: its symbols, as a tree or as a flat list, and its mapped alarm groups
    /// with their alarms, and their total count.
    /// </summary>
    public void DetermineAllPublishedVariables()
    {
      IMetaObject metaObject = _iecSymbolPublishingEditor.GetObjectToRead();
      IecSymbolPublishingObject.GetParents(metaObject, out _, out IMetaObjectStub mosApp);
      // The same data type set is passed to the collector and to every wrapped result node.
      IecDataTypeSet iecDataTypeSet = _iecSymbolPublishingEditor.IecDataTypeSetToRead;
      IecSymbolSetVariableCollectorService.PublishInformation? publishInformation = IecSymbolSetVariableCollectorService.DetermineAllPublishedVariables(
        _iecSymbolPublishingEditor.IecSymbolSetToRead, iecDataTypeSet, IecSymbolPublishingObject.IsPlcOpenCompatSet(metaObject), mosApp, metaObject);

      ResultTreeTableModel tableModel = new ResultTreeTableModel();
      int iCountExportedSymbols = 0;
      // Without publish information the table holds only alarm group nodes, and the count starts
      // at zero.
      if (publishInformation.HasValue)
      {
        tableModel.AddNodes(WrapIntoResultNodes(_bFlatList ? publishInformation.Value.FlattenSymbols() : publishInformation.Value.Roots, iecDataTypeSet));
        iCountExportedSymbols = publishInformation.Value.NumberOfSymbols;
      }

      foreach (AlarmGroupEntry alarmGroupEntry in _iecSymbolPublishingEditor.AlarmGroupEntrySetToRead.AlarmGroupEntries)
      {
        // Groups whose object is not an alarm group add neither a node nor a count.
        if (ELREVIA.CommunicationShared.UtilsService.IsAlarmGroup(metaObject.ProjectHandle, alarmGroupEntry.ObjectGuid, APEnvironment.ObjectMgr))
        {
          ulong alarms = IecSymbolSetVariableCollectorService.CountPublishedAlarms(metaObject.ProjectHandle, alarmGroupEntry.ObjectGuid);
          string stAlarmGroup = APEnvironment.ObjectMgr.GetObjectToRead(metaObject.ProjectHandle, alarmGroupEntry.ObjectGuid).Name;
          tableModel.AddNode(new AlarmGroupResultNode(true, stAlarmGroup, alarms));
          iCountExportedSymbols += (int)alarms;
        }
      }

      // The model is set before the count is shown, and both are replaced on every rebuild.
      _resultModelListener.SetTableModel(tableModel);
      _resultModelListener.ShowNumberOfExportedSymbols(iCountExportedSymbols);
    }

    /// <summary>
    /// Uses yield, so wrapping runs only when AddNodes enumerates the sequence. Only nodes
    /// reporting IsRootNode are passed on.
    /// </summary>
    private IEnumerable<ResultNode> WrapIntoResultNodes(IEnumerable<PublishedSymbol> exportedSymbols,IecDataTypeSet iecDataTypeSet)
    {
      foreach (PublishedSymbol exSy in exportedSymbols)
      {
        ResultNode resultNode = WrapIntoResultNode(true, exSy, iecDataTypeSet);
        if (resultNode.IsRootNode)
        {
          yield return resultNode;
        }
      }
    }

    /// <summary>
    /// Depth-first recursion: each sub item becomes a child marked as non-root, to any nesting
    /// depth.
    /// </summary>
    private ResultNode WrapIntoResultNode(bool isRoot, PublishedSymbol exportedSymbol,IecDataTypeSet iecDataTypeSet)
    {
      ResultNode newNode = new ResultNode(isRoot, exportedSymbol, this,iecDataTypeSet);
      foreach (PublishedSymbol nextSy in exportedSymbol.SubItems)
      {
        ResultNode subNode = WrapIntoResultNode(false, nextSy,iecDataTypeSet);
        newNode.AddChild(subNode);
      }
      return newNode;
    }


    public bool NavigateTo(NavigationItem navigationItem)
    {
      bool bNavigateTo = false;
      // Only data type set targets are handled here; any other target returns false.
      if (EEditorPosition.DataTypeSet == navigationItem.NavigationTarget)
      {
        _iecSymbolPublishingEditor.NavigateTo(navigationItem);
        bNavigateTo = true;
      }
      return bNavigateTo;
    }

    public void Initialize()
    {
      // The flat list option is visible only when the command line has the "debug" switch.
      _resultModelListener.SetVisible(EEditorPosition.FlatList, APEnvironment.Engine.CommandLineManager.HasSwitch("debug"));
    }

    public void PresentationStyleChanged(bool bFlatList)
    {
      _bFlatList = bFlatList;
      DetermineAllPublishedVariables();
    }


    public void GenerateCode()
    {
      IMetaObjectStub project;
      IMetaObjectStub application;
      IecSymbolPublishingObject.GetParents(_iecSymbolPublishingEditor.MetaObject, out project, out application);
      // Nothing happens when the object has no parent application or the batch command is not
      // available.
      if (application == null)
        return;

      ICommand command = APEnvironment.Engine.CommandManager.GetBatchCommand("project", "generatecodeactiveapp");
      if (command == null)
        return;
      
      command.ExecuteBatch(string.Format("--applicationGuid={0}", application.ObjectGuid));
    }
  }
}
