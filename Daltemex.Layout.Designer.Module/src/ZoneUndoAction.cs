/*
 * Base for undo actions that target a zone by path. At construction it gets the zone name resolver
 * from the service provider and keeps the path. Derived actions call GetZone when they run, so the
 * zone is resolved freshly each time.
 */
using System;
using System.Globalization;
using System.Linq;
using Daltemex.Presentation.Zones;
using Daltemex.Undo;

namespace Daltemex.Presentation.Design
{
    public abstract partial class ZoneUndoAction : UndoAction
    {
        protected string ZonePath { get; private set; }
        protected readonly IServiceProvider _ServiceProvider;
        protected readonly IZoneNameResolver _ZoneNameResolver;

        public ZoneUndoAction(string zonePath, IServiceProvider serviceProvider)
        {
            if (zonePath == null)
                throw new ArgumentNullException("zonePath");
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");

            // A missing resolver fails here at construction, not later during undo.
            _ZoneNameResolver = serviceProvider.GetService(typeof(IZoneNameResolver)) as IZoneNameResolver;
            if (_ZoneNameResolver == null)
                throw new ArgumentException("Cannot retrieve zone name resolver from service provider.", "serviceProvider");

            this.ZonePath = zonePath;
            _ServiceProvider = serviceProvider;
        }

        /// <summary>
        /// Re-records the path from a live zone, so later lookups follow that zone's current
        /// position.
        /// </summary>
        protected void UpdateZonePath(BaseZone zone)
        {
            ZonePath = _ZoneNameResolver.GetPath(zone);
        }

        /// <summary>
        /// Resolver exceptions are wrapped with the path in the message. A path that resolves to
        /// null throws InvalidOperationException, so callers never receive null.
        /// </summary>
        protected BaseZone GetZone()
        {
            BaseZone ret = null;

            try
            {
                ret = _ZoneNameResolver.FindZone(ZonePath);
            }
            catch (Exception exception)
            {
                var message = string.Format(CultureInfo.InvariantCulture, "Cannot resolve the zone path '{0}' due to exception, '{1}'.", ZonePath, exception.Message);
                throw new Exception(message, exception);
            }

            if (ret == null)
            {
                var message = string.Format(CultureInfo.InvariantCulture, "Cannot resolve the zone path '{0}'.", ZonePath);
                throw new InvalidOperationException(message);
            }

            return ret;
        }

        /// <summary>The zone as the kind the action works on (null when it is of another kind).</summary>
        protected T GetZone<T>() where T : BaseZone
        {
            return GetZone() as T;
        }
    }
}
