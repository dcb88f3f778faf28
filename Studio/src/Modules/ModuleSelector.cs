/*
 * Handles a request to select a module. It looks up the module's properties and records them as
 * Selected with the requested path. It then updates the sidebar's tree and icon views, passes the
 * old and new selection to ModuleManager.SelectModule, and finally opens the path in the module. A
 * static flag drops new requests while one is queued or running. The work runs on the current
 * dispatcher, either queued or at once.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Daltemex.Studio.Properties;
using Daltemex.Studio.Sidebar;
using Daltemex.Module.Services;

namespace Daltemex.Studio.Modules
{
  public static class ModuleSelector
  {
    private delegate void Del();
    public static void Select(string moduleName, string path, bool setFocus, bool async, object defaultContent, bool newPage)
    {
      if (App.IsShuttingDown) return;
      // While a selection is queued or running, new requests are dropped unless the application is
      // closing. The flag is set here, before dispatch, so a second asynchronous call made before
      // the first one runs is ignored.
      if (_ignoreSelections && !App.IsClosing) return;
      _ignoreSelections = true;

      Del del = delegate
      {
        _ignoreSelections = true;
        try
        {
          App.LogMessage("Select");

          var oldmp = Selected; // get current selection
          var mp = ModuleManager.GetModuleProperties(moduleName);
          // When no properties exist for the name, the user is shown an access-denied message and
          // nothing changes; the finally block still clears the flags.
          if (mp == null)
          {
            var message = string.Format("{0}{1}{2}", 
                  Properties.Resources.ModuleNotPermissionedPart1,
                  Environment.NewLine,
                  Properties.Resources.ModuleNotPermissionedPart2);
            MessageBox.Show(Application.Current.MainWindow, message, Daltemex.Studio.Properties.Resources.AccessDenied, 
                  MessageBoxButton.OK, MessageBoxImage.Information);
            return;
          }
          Selected = mp;

          Selected.CurrentPath = path;

          // _activating is true only when the module is not yet active. In that case the requested
          // path is kept in _initialPath and set again after ContentSelection.
          _activating = !Selected.IsActive; // true when not already selected

          if (_activating)
            _initialPath = Selected.CurrentPath;

          SidebarSelection(Selected); // visual selection
          ContentSelection(oldmp, Selected);

          if (_activating)
          {
            if (!string.IsNullOrEmpty(_initialPath))
              Selected.CurrentPath = _initialPath;
          }

          // For a module that is already active, newPage runs the New command against its main
          // content.
          if (!_activating)
            if (newPage)
              ApplicationCommands.New.Execute(null, Selected.MainContent);

          SubContentSelection(Selected);
        }
        finally
        {
          // These flags are reset on every exit, including the early return, so the next request
          // is accepted.
          _ignoreSelections = false;
          _activating = false;
          _initialPath = string.Empty;
        }
      };

      if (async)
      {
        // BeginInvoke queues the work and returns at once; Invoke runs it before returning.
        Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, del);
      }
      else
      {
        // run synchronous
        Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Normal, del);
      }
    }

    static bool _ignoreSelections = false;
    static bool _activating = false; // flag to set for current selection 
    static string _initialPath = string.Empty;

    public static ModuleProperties Selected { get; set; }

    public static string SelectedName
    {
      get
      {
        if (Selected == null)
          return string.Empty;

        return Selected.Name;
      }
    }

    private static void SidebarSelection(ModuleProperties mp)
    {
      App.LogMessage("SidebarSelection: " + mp.Key);
      var sidebar = App.MainForm.SidebarControl; // get the Sidebar control
      var item = SidebarHelper.FindItem(sidebar, mp.Name, mp.CurrentPath); // get the SidebarItem
      if (sidebar.AllTree.IsVisible && (sidebar.AllTree.SelectedItem != item)) // visual tree selection
        sidebar.AllTree.SelectedItem = item;
      if (sidebar.IconsTree.IsVisible && (sidebar.IconsTree.SelectedItem != item)) // visual list selection
        sidebar.IconsTree.SelectedItem = item;
      sidebar.SelectedItem = item; // set data selection object
    }

    private static void ContentSelection(ModuleProperties oldmp, ModuleProperties mp)
    {
      if (mp != null)
        App.LogMessage("Content: " + mp.Key);
      ModuleManager.SelectModule(oldmp, mp);
    }

    private static void SubContentSelection(ModuleProperties mp)
    {
      App.LogMessage("SubContentSelection: " + mp.Key);
      var path = mp.CurrentPath; // new path if not empty 
      // An empty path leaves the module showing its current content.
      if (string.IsNullOrEmpty(path))
        return;

      mp.Open(path);
    }

  }
}
