/*
 * Holds the application wrappers of one type, together with the property names requested for that
 * type, and keeps them current as applications are added or removed. A set can be built from core
 * records, which it wraps, or from existing wrappers, which it reuses; null entries are skipped
 * either way. The set of the All type also serves as a master set: it wraps core records on demand
 * without duplicates, and it reports ready only after it has been marked full. Most updates after
 * construction take the one update lock.
 */
namespace Daltemex.Script.Api.Concrete.V3
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal sealed class MoxieApplicationSet
    {
        private readonly List<MoxieApplication> _apps = new List<MoxieApplication>();

        private readonly string _type;

        private readonly object _updateLock = new object();

        private string[] _applicationPropertyList;

        /// <summary>
        /// Only meaningful for the All type; UpdateMasterSetReady sets it and nothing here resets
        /// it.
        /// </summary>
        private bool _masterSetIsFull;

        public string[] ApplicationPropertyList
        {
            get { return _applicationPropertyList; }
        }

        public string Type
        {
            get { return _type; }
        }

        public int Count
        {
            get { return _apps.Count; }
        }

        internal MoxieApplicationSet(string type, string[] applicationPropertyList, MoxieCoreAppData[] coreApps)
        {
            if (string.IsNullOrEmpty(type))
            {
                throw new ArgumentException("value is empty or null", "type");
            }

            if (applicationPropertyList == null)
            {
                throw new ArgumentNullException("applicationPropertyList");
            }

            if (coreApps == null)
            {
                throw new ArgumentNullException("coreApps");
            }

            _type = type;
            _applicationPropertyList = applicationPropertyList;

            foreach (var coreApp in coreApps)
            {
                if (coreApp != null)
                {
                    AddCoreApp(coreApp);
                }
            }
        }

        internal MoxieApplicationSet(string type, string[] applicationPropertyList, IEnumerable<MoxieApplication> apps)
        {
            if (string.IsNullOrEmpty(type))
            {
                throw new ArgumentException("value is empty or null", "type");
            }

            if (applicationPropertyList == null)
            {
                throw new ArgumentNullException("applicationPropertyList");
            }

            if (apps == null)
            {
                throw new ArgumentNullException("apps");
            }

            _type = type;
            _applicationPropertyList = applicationPropertyList;

            foreach (var app in apps)
            {
                if (app != null)
                {
                    _apps.Add(app);
                }
            }
        }

        /// <summary>
        /// A set of any other type is ready at once; the All set is ready only after
        /// UpdateMasterSetReady has run.
        /// </summary>
        internal bool IsSetReady()
        {
            return _type != MoxieApplicationType.All || _masterSetIsFull;
        }

        internal void UpdateMasterSetReady()
        {
            if (_type == MoxieApplicationType.All)
            {
                _masterSetIsFull = true;
            }
        }

        /// <summary>
        /// Matches by comparing each wrapper's Guid with the record's folder pointer Guid. The
        /// lookup and the add share the lock, so two callers cannot both add the same record. A
        /// null record gives null, and any type other than All throws.
        /// </summary>
        internal MoxieApplication EnsureAppInScriptMasterSet(MoxieCoreAppData app)
        {
            if (_type == MoxieApplicationType.All)
            {
                if (app == null)
                {
                    return null;
                }

                lock (_updateLock)
                {
                    var existingMoxieApp = _apps.FirstOrDefault(a => a.Guid == app.Folder.Pointer.Guid);

                    if (existingMoxieApp != null)
                    {
                        return existingMoxieApp;
                    }

                    return AddCoreApp(app);
                }
            }

            var message = string.Format("only {0} is supported", MoxieApplicationType.All);
            throw new NotSupportedException(message);
        }

        internal void ProcessAddedApplication(IMoxieApplication addedApp)
        {
            lock (_updateLock)
            {
                // A wrapper joins when its type matches this set's type, or when this is the All
                // set, which takes every type.
                if (IsApplicationInMySet(addedApp))
                {
                    _apps.Add(addedApp as MoxieApplication);
                }
            }
        }

        /// <summary>
        /// Removes the wrapper from the list without disposing it.
        /// </summary>
        internal void ProcessRemovedApplication(MoxieApplication removedApp)
        {
            lock (_updateLock)
            {
                _apps.Remove(removedApp);
            }
        }

        internal MoxieApplication FindMoxieApp(MoxieCoreAppData coreApp)
        {
            lock (_updateLock)
            {
                return _apps.FirstOrDefault(a => a.Guid == coreApp.Folder.Pointer.Guid);
            }
        }

        /// <summary>
        /// Whatever ComputeDiff returns is placed ahead of the existing names. For example, with
        /// old names {A, B} and a result of {C}, the list becomes {C, A, B}. An empty result leaves
        /// the array untouched.
        /// </summary>
        internal void UpdatePropertyList(string[] applicationPropertyList)
        {
            lock (_updateLock)
            {
                var mergeList = MoxieAppPropertyMap.ComputeDiff(_applicationPropertyList, applicationPropertyList);
                if (mergeList.Count > 0)
                {
                    mergeList.AddRange(_applicationPropertyList);
                    _applicationPropertyList = mergeList.ToArray();
                }
            }
        }

        /// <summary>
        /// Disposes each wrapper but leaves them all in the list.
        /// </summary>
        internal void Dispose()
        {
            lock (_updateLock)
            {
                foreach (var app in _apps)
                {
                    app.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, and takes no lock, so callers see later changes.
        /// </summary>
        internal IList<MoxieApplication> GetApps()
        {
            return _apps;
        }

        private bool IsApplicationInMySet(IMoxieApplication app)
        {
            var check =
                MoxieApplicationType.IsApplicationTypeMatch(app.Type, _type) || _type == MoxieApplicationType.All;
            return check;
        }

        /// <summary>
        /// Finds the wrapper by Guid, then removes and returns it, or returns null if there is
        /// none. It takes no lock and does not dispose the wrapper.
        /// </summary>
        private MoxieApplication RemoveCoreApp(MoxieCoreAppData coreApp)
        {
            var removedApp = _apps.FirstOrDefault(a => a.Guid == coreApp.Folder.Pointer.Guid);
            if (removedApp != null)
            {
                _apps.Remove(removedApp);
            }

            return removedApp;
        }

        /// <summary>
        /// Always creates a new wrapper without checking for duplicates. EnsureAppInScriptMasterSet
        /// checks for a match before calling it.
        /// </summary>
        private MoxieApplication AddCoreApp(MoxieCoreAppData coreApp)
        {
            var app = new MoxieApplication(coreApp);

            _apps.Add(app);

            return app;
        }
    }
}
