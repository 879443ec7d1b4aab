/*
 * Implements a context-menu command that publishes the selected POU signature, or one of its
 * variables, into an IEC symbol publishing object. CreateBatchArguments turns the browser
 * selection and the chosen publishing object into a flat string array, asking the user through
 * PublishSymbolForm when more than one object lies below the active application. ExecuteBatch
 * parses that array back, opens the publishing editor for the object and hands its presenter a
 * signature or variable id. The selection is re-read on every call, so Name, IsVisible and Enabled
 * each reflect the selection at that moment.
 */
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Commands;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Implementation.Commands;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.LanguageModelManager.InternalInterfaces;
using _3S.ElreVia.ObjectManagerUtilities;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.UI.View;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ELREVIA.IecSymbolPublishing.UI.Commands
{
  [TypeGuid("{7403E5AF-0DCF-424A-BA08-E76783C2EA3D}")]
  public sealed class PublishSymbolCommand : IStandardCommand
  {
    /// <summary>
    /// <see cref="IStandardCommand.Category"/>
    /// </summary>
    public System.Guid Category
    {
      // Places the command under the communication category by reusing that category's attribute
      // GUID.
      get { return CommunicationCommandsCategory.TypeGuid; }
    }

    /// <summary>
    /// <see cref="IStandardCommand.Name"/>
    /// </summary>
    public string Name
    {
      get
      {
        // The name embeds the current selection through Selection.ToString, e.g. a variable Var in
        // program Prog gives "Prog.Var", and a library signature adds " [libId]"; with no
        // selection the format receives null.
        var selection = GetSelectedVariable();
        return string.Format(Strings.PublishSymbolCommandName, selection?.ToString());
      }
    }

    /// <summary>
    /// <see cref="IStandardCommand.Description"/>
    /// </summary>
    public string Description
    {
      get { return Name; }
    }


    /// <summary>
    /// <see cref="IStandardCommand.ToolTipText"/>
    /// </summary>
    public string ToolTipText
    {
      get { return Description; }
    }

    /// <summary>
    /// <see cref="IStandardCommand.SmallIcon"/>
    /// </summary>
    public Icon SmallIcon
    {
      get { return Icons.IecSymbolPublisher; }
    }

    /// <summary>
    /// <see cref="IStandardCommand.LargeIcon"/>
    /// </summary>
    public Icon LargeIcon
    {
      get { return SmallIcon; }
    }

    /// <summary>
    /// <see cref="IStandardCommand.AddedToUI"/>
    /// </summary>
    public void AddedToUI()
    {
    }

    /// <summary>
    /// <see cref="IStandardCommand.RemovedFromUI"/>
    /// </summary>
    public void RemovedFromUI()
    {
    }

    /// <summary>
    /// <see cref="IStandardCommand.CreateBatchArguments"/>
    /// </summary>
    public string[] CreateBatchArguments()
    {
      // Builds the layout that ExecuteBatch expects: project handle, publishing object GUID,
      // application GUID, library id (empty when absent), signature GUID and, for a variable
      // selection only, the variable name, so five or six entries.
      var selection = GetSelectedVariable();
      if (selection == null)
        return null;

      // Materialized once because the count chooses the branch below and the same items are passed
      // to the dialog.
      var symbolConfigurations = GetAllSymbolPublishingObjects().ToArray();
      var arguments = new List<string>();
      // Exactly one publishing object is used without asking, and several require a choice in the
      // dialog; none, or a cancelled dialog, yields null and no arguments are built.
      if (1 == symbolConfigurations.Length)
      {
        arguments.Add(symbolConfigurations[0].Mos.ProjectHandle.ToString());
        arguments.Add(symbolConfigurations[0].Mos.ObjectGuid.ToString());
      }
      else if (1 < symbolConfigurations.Length)
      {
        using (PublishSymbolForm form = new PublishSymbolForm(selection.ToString(), symbolConfigurations))
        {
          if (DialogResult.OK == form.ShowDialog())
          {
            arguments.Add(form.SelectedSymbolConfig.ProjectHandle.ToString());
            arguments.Add(form.SelectedSymbolConfig.ObjectGuid.ToString());
          }
          else
          {
            return null;
          }
        }
      }
      else
      {
        return null;
      }

      arguments.Add(selection.ApplicationGuid.ToString());
      // An empty string marks "no library"; ExecuteBatch tests it with IsNullOrEmpty and then uses
      // the application's precompile context.
      arguments.Add(selection.LibraryId?.ToString() ?? "");
      arguments.Add(selection.Signature.ObjectGuid.ToString());
      if (selection.Variable != null)
      {
        arguments.Add(selection.Variable.Name);
      }
      return arguments.ToArray();
    }

    /// <summary>
    /// <see cref="IStandardCommand.ExecuteBatch"/>
    /// </summary>
    /// <param name="arguments"><see cref="IStandardCommand.ExecuteBatch"/></param>
    public void ExecuteBatch(string[] arguments)
    {
      // Only five or six arguments are accepted, matching what CreateBatchArguments produces; the
      // exceptions carry the console command path and the violated bound.
      if (arguments.Length < 5)
      {
        throw new BatchTooFewArgumentsException(BatchCommand, arguments.Length, 5);
      }

      if (arguments.Length > 6)
      {
        throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 6);
      }

      // The Parse calls throw on malformed text, so the positions must match CreateBatchArguments
      // exactly.
      var projectHandle = int.Parse(arguments[0]);
      var symbolViewGuid = System.Guid.Parse(arguments[1]);
      var applicationGuid = System.Guid.Parse(arguments[2]);
      var libraryId = arguments[3];
      var signatureGuid = System.Guid.Parse(arguments[4]);

      IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(projectHandle, symbolViewGuid);
      // Opens the publishing object's editor through the symbol publishing view factory; the
      // publish runs inside that editor's presenter, so a missing view or an editor of another
      // type ends the call with an exception.
      var view = APEnvironment.Engine.Frame.OpenEditorView(mos, IecSymbolPublishingEditorViewFactory.Guid, null);
      if (null == view)
        throw new System.InvalidOperationException("No iec symbol publishing view available");

      var editor = view.Editor as Presenter.IecSymbolPublishingEditor;
      if (null == editor)
        throw new System.InvalidOperationException("No iec symbol publishing view available");


      IPreCompileContext precompileContext;
      // A library id selects that library's precompile context, otherwise the application GUID
      // does; the signature GUID is then looked up in the chosen context.
      if (!string.IsNullOrEmpty(libraryId))
      {
        precompileContext = APEnvironment.LanguageModelMgr.GetLibraryPrecompileContext(libraryId);
      }
      else
      {
        precompileContext = APEnvironment.LanguageModelMgr.GetPrecompileContext(applicationGuid);
      }

      var signature = precompileContext.GetSignature(signatureGuid);
      if (null == signature)
      {
        throw new System.InvalidOperationException("Invalid signature passed.");
      }
      var identification = new IecPrecompileSignatureId(signature);

      // A sixth argument is a variable name, resolved relative to the signature id; without it the
      // whole signature is published.
      if (arguments.Length > 5)
      {
        var varId = new IecPrecompileVariableId(arguments[5], identification);
        editor.SymbolPublishingPresenter.PublishTopLevelVariable(varId);
      }
      else
      {
        editor.SymbolPublishingPresenter.PublishTopLevelSignature(identification);
      }
    }

    /// <summary>
    /// <see cref="IStandardCommand.IsVisible"/>
    /// </summary>
    /// <param name="bContextMenu"><see cref="IStandardCommand.IsVisible"/></param>
    public bool IsVisible(bool bContextMenu)
    {
      // Shown only in context menus, and only when something is selected and the active
      // application has at least one publishing object below it.
      return bContextMenu
        && (GetSelectedVariable() != null)
        && GetAllSymbolPublishingObjects().Any();
    }

    /// <summary>
    /// <see cref="IStandardCommand.Enabled"/>
    /// </summary>
    public bool Enabled
    {
      get
      {
        var selection = GetSelectedVariable();
        // Only programs and function blocks can be published; any other POU type leaves the
        // command visible but disabled.
        return null != selection && (Operator.Program == selection.Signature.POUType || Operator.FunctionBlock == selection.Signature.POUType);
      }
    }

    /// <summary>
    /// This is the command that is used in console mode to invoke the command.
    /// </summary>
    public string[] BatchCommand { get; } = new string[] { "communication", "publish_symbol" };

    /// <summary>
    /// Returns an empty sequence when no application is selected, otherwise the project's
    /// publishing objects that lie below the active application. The query is lazy, so each
    /// enumeration asks the object manager again.
    /// </summary>
    private IEnumerable<PublishSymbolForm.SymbolSet> GetAllSymbolPublishingObjects()
    {
      var activeApp = Utilities.GetCurrentlySelectedApplication();
      if (activeApp == null)
        return Enumerable.Empty<PublishSymbolForm.SymbolSet>();
      return APEnvironment.ObjectMgrUtilities.GetAllMetaObjectStubs(activeApp.ProjectHandle, typeof(IecSymbolPublishingObject))
        .Where((mos) => Utilities.IsChildOf(mos, activeApp))
        .Select(mos => new PublishSymbolForm.SymbolSet(mos))
        ;
    }

    private IIdentifierInfo2 GetSelectedIdentInfo()
    {
      // Asks the browser helper for the current selection; a missing precompile context means
      // nothing usable is selected.
      APEnvironment.BrowserCommandHelper.GetCurrentSelection(WhatToFind.All, out IExpression6 expression, out string isvar, out System.Guid appGuid, out IPreCompileContext preCtxt);
      if(null == preCtxt)
      {
        return null;
      }
      // Identifier info from a parsed expression is preferred; otherwise the selected text is
      // resolved in the application and the first match taken, which turns into null if it is not
      // an IIdentifierInfo2.
      if(null != expression && null != expression.IdentifierInfo)
      {
        return expression.IdentifierInfo;
      }
      var pos = preCtxt.GetIdentifierInfo(appGuid, isvar)?.FirstOrDefault();
      return pos as IIdentifierInfo2;
    }

    private Selection GetSelectedVariable()
    {
      // Info with a variable yields a Selection of that variable and its containing signature;
      // info with only a signature yields a Selection whose Variable is null. Any failed cast
      // returns null.
      var cfPou = GetSelectedIdentInfo();
      if (null != cfPou)
      {
        if(null != cfPou.Variable)
        {
          var variable = cfPou.Variable as _IVariable;
          if(null != variable)
          {
            if (cfPou.ContainingSignature is _ISignature signature)
            {
              // The precompile signature id supplies the application GUID and library id that
              // later go into the batch arguments.
              var id = new IecPrecompileSignatureId(signature);
              return new Selection(variable, signature, id.ApplicationGuid, id.LibraryId);
            }
          }
        }
        else if(null != cfPou.Signature)
        {
          var signature = cfPou.Signature as _ISignature;
          if(null != signature)
          {
            var id = new IecPrecompileSignatureId(signature);
            return new Selection(null, signature, id.ApplicationGuid, id.LibraryId);
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Read-only snapshot of the browser selection; Variable is null when the whole signature was
    /// selected.
    /// </summary>
    private sealed class Selection
    {
      public readonly string LibraryId;
      public readonly System.Guid ApplicationGuid;
      public readonly _IVariable Variable;
      public readonly _ISignature Signature;

      public Selection(_IVariable variable, _ISignature signature, System.Guid applicationGuid, string libraryId)
      {
        Variable = variable;
        Signature = signature;
        ApplicationGuid = applicationGuid;
        LibraryId = libraryId;
      }

      public override string ToString()
      {
        string text;
        if (null != Variable)
        {
          text = Signature.OrgName + "." + Variable.OrgName;
        }
        else
        {
          text = Signature.OrgName;
        }
        // The suffix shows where the signature lives: the library id in brackets, or " [POOL]"
        // when there is no library id and the application GUID is empty; application signatures
        // get no suffix.
        if (!string.IsNullOrEmpty(LibraryId))
        {
          text += $" [{LibraryId}]";
        }
        else if (ApplicationGuid == System.Guid.Empty)
        {
          text += " [POOL]";
        }
        return text;
      }
    }
  }
}
