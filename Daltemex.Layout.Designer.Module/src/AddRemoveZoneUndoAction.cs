namespace Daltemex.Presentation.Design
{
    using System;

    using Daltemex.Presentation;
    using Daltemex.Presentation.Markup;
    using Daltemex.Presentation.Zones;
    using Daltemex.Undo;

    /// <summary>
    /// Allows undo and redo of zone addition and removal.
    /// </summary>
    public sealed class AddRemoveZoneUndoAction : UndoAction
    {
        private IServiceProvider _ServiceProvider;
        private string _SerializedZone;
        private string _ParentPath;
        private string _ZoneName;

        /// <summary>
        /// Gets the state of the action.
        /// </summary>
        public AddRemoveUndoState AddRemoveState { get; private set; }

        /// <summary>
        /// Gets the name of the zone being added or removed.
        /// </summary>
        public string ZoneName
        {
            get { return _ZoneName; }
        }

        /// <summary>
        /// Gets the full path of the parent of the zone being added or removed.
        /// </summary>
        public string Parent
        {
            get { return _ParentPath; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Daltemex.Presentation.Design.AddRemoveZoneUndoAction"/> class.
        /// </summary>
        /// <param name="state">The add/remove state.</param>
        /// <param name="zone">The zone.</param>
        /// <param name="parentPath">The full path to the parent element.</param>
        /// <param name="serviceProvider">The service provider.</param>
        /// <exception cref="T:System.ArgumentNullException">Thrown if <paramref name="zone"/>, <paramref name="parentPath"/> or <paramref name="serviceProvider"/> is null.</exception>
        public AddRemoveZoneUndoAction(AddRemoveUndoState state, BaseZone zone, string parentPath, IServiceProvider serviceProvider)
        {
            if (zone == null)
            {
                throw new ArgumentNullException("zone");
            }
            if (parentPath == null)
            {
                throw new ArgumentNullException("parentPath");
            }
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }

            // The name and parent path found the zone again later, so undo and redo act on
            // whatever zone holds that path at the time.
            _ZoneName = zone.Name;
            AddRemoveState = state;
            // The zone is serialized now, so undoing a removal rebuilds it as it was when this
            // action was made.
            _SerializedZone = ZoneSerializer.SerializeZone(zone);
            _ParentPath = parentPath;
            _ServiceProvider = serviceProvider;
        }

        /// <summary>
        /// Actual implementation of the UndoCore function.
        /// </summary>
        protected override void UndoCore()
        {
            // Undo does the opposite of the recorded state; redo repeats it.
            if (AddRemoveState == AddRemoveUndoState.Add)
            {
                RemoveZone();
            }
            else
            {
                AddZone();
            }
        }

        private void AddZone()
        {
            IZoneNameResolver resolver = _ServiceProvider.GetService(typeof(IZoneNameResolver)) as IZoneNameResolver;
            // When the resolver or the parent container cannot be found, the step does nothing and
            // raises no error.
            if (resolver != null)
            {
                ContainerZone parent = resolver.FindZone(_ParentPath) as ContainerZone;
                if (parent != null)
                {
                    // Each re-add deserializes a new instance from the saved text instead of
                    // reusing an earlier zone object.
                    BaseZone zone = ZoneSerializer.DeserializeZone(_SerializedZone, _ServiceProvider);
                    parent.Children.Add(zone);
                }
            }
        }

        /// <summary>
        /// Actual implementation of the RedoCore function.
        /// </summary>
        protected override void RedoCore()
        {
            if (AddRemoveState == AddRemoveUndoState.Remove)
            {
                RemoveZone();
            }
            else
            {
                AddZone();
            }
        }

        private void RemoveZone()
        {
            IZoneNameResolver resolver = _ServiceProvider.GetService(typeof(IZoneNameResolver)) as IZoneNameResolver;
            if (resolver != null)
            {
                ContainerZone parent = resolver.FindZone(_ParentPath) as ContainerZone;
                if (parent != null)
                {
                    // The child path is the parent path and the zone name joined with a dot, for
                    // example Root.Main with News gives Root.Main.News.
                    BaseZone child = resolver.FindZone(string.Format("{0}.{1}", _ParentPath, _ZoneName));
                    parent.Children.Remove(child);
                    // The removed zone is closed, so a later undo has to rebuild it from the
                    // serialized text.
                    child.Close();
                }
            }
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents the current <see cref="Object"/>.
        /// </summary>
        /// <returns>A <see cref="string"/> that represents the current <see cref="Object"/>.</returns>
        public override string ToString()
        {
            string s = string.Format(": Parent Path={0}, Zone Name={1}", _ParentPath, _ZoneName);

            switch (AddRemoveState)
            {
                case AddRemoveUndoState.Add:
                    return "Add Zone" + s;

                case AddRemoveUndoState.Remove:
                    return "Remove Zone" + s;

                default:
                    // Any state other than Add or Remove is labelled with both words.
                    return "Add/Remove Zone" + s;
            }
        }
    }
}
