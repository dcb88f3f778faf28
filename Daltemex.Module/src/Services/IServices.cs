using System;
using System.Windows;

namespace Daltemex.Module.Services
{
    /// <summary>The host's recently-used items.</summary>
    public interface IRecentItemsService
    {
        BasicItem Find(BasicItem item);
        void Add(BasicItem item);
        void Insert(BasicItem item);
        void Remove(BasicItem item);
        void Rename(BasicItem oldItem, BasicItem newItem);
    }

    /// <summary>The open documents (child items) of each module, as the host lists them.</summary>
    public interface IChildItemsService
    {
        BasicItem Find(BasicItem item);
        void Add(BasicItem item);
        void Insert(BasicItem item);
        void Remove(BasicItem item);
        void Rename(BasicItem oldItem, BasicItem newItem);
        void Select(BasicItem item);
        void Notice(BasicItem item, string notice);
    }

    /// <summary>The document tabs of each module.</summary>
    public interface ITabItemsService
    {
        /// <summary>Follows the tabs of the tab control of the item's module.</summary>
        void SetTabControl(BasicItem item, FrameworkElement tabControl);

        /// <summary>Selects the tab of the item's module and path; false when there is none.</summary>
        bool Select(BasicItem item);
    }

    /// <summary>The zoom value of each module.</summary>
    public interface IZoomService
    {
        double Max { get; }
        double Min { get; }
        double GetValue(BasicItem item);
        void SetValue(BasicItem item, double value);
    }

    /// <summary>Custom menu entries of the modules.</summary>
    public interface ICustomMenuService
    {
        BasicItem Find(BasicItem item);
        void Add(BasicItem item);
        void Remove(BasicItem item);
        void Rename(BasicItem oldItem, BasicItem newItem);
    }

    /// <summary>Files, links, help and option pages that the host opens.</summary>
    public interface IDataService
    {
        bool Exists(string path);
        void Open(string name);
    }

    /// <summary>Calls on the host itself.</summary>
    public interface IHostExtrasService
    {
        void SetFocus();
        void LanguageChanged(string moduleName);
        void Select(string moduleName, string path);
    }

    /// <summary>The host's undo service.</summary>
    public interface IUndoService
    {
    }

    /// <summary>Items that the host watches for events.</summary>
    public interface IEventService
    {
        void AddEvent(BasicItem item);
        void RemoveEvent(BasicItem item);
    }

    /// <summary>The host's log.</summary>
    public interface ILogService
    {
        void Log(string text, string category);
        void Log(string text, Exception e);
        void Show();
    }
}
