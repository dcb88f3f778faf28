/*
 * Walks a zone tree and lazily yields each data reference whose data source is the local file
 * system. Container children and zones hosted by scene elements are visited recursively first, so
 * a nested zone's references come out before its parent's own. Next the opacity brushes on
 * 3D-content and panel zones are checked. Last come the zone's own media properties, read from the
 * first zone type that matches in a fixed order. No deduplication is done, so a file used by two
 * zones is yielded twice.
 */
using System.Collections.Generic;
using System.Linq;
using Daltemex.Module;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Markup;
using Daltemex.Presentation.Media3D;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// Provides the Layout Designer module.
    /// </summary>
    public partial class LayoutDesignerModule : AddInBase
    {
        #region <locals>

        /// <summary>
        /// Enumerates the references to local files used by a zone and by the zones it contains.
        /// </summary>
        /// <param name="currentZone">The zone to inspect.</param>
        private IEnumerable<IDataReference> GetLocalFileReferences(BaseZone currentZone)
        {
            // The recursion goes as deep as the zone nesting, and each yielded reference passes
            // back up through every enclosing iterator. Nothing runs until the caller enumerates
            // the result.
            ContainerZone container = currentZone as ContainerZone;
            if (container != null)
            {
                foreach (BaseZone tempZone in container.Children)
                {
                    foreach (IDataReference reference in GetLocalFileReferences(tempZone))
                    {
                        yield return reference;
                    }
                }
            }

            SceneZone scene = currentZone as SceneZone;
            if (scene != null)
            {
                // Only scene children that are zone scene elements are followed, and other scene
                // children are ignored. Each element's zone is then walked like a container child.
                foreach (ZoneSceneElement element in scene.Children.OfType<ZoneSceneElement>())
                {
                    foreach (IDataReference reference in GetLocalFileReferences(element.Zone))
                    {
                        yield return reference;
                    }
                }
            }

            // The opacity brush checks are independent ifs outside the else-if chain below, so a
            // zone that matches one of them still goes on to the type checks that follow.
            Content3DZone content = currentZone as Content3DZone;
            if (content != null && content.OpacityBrush != null)
            {
                IDataReference reference = content.OpacityBrush.DataReference;
                // A reference counts only when its data source equals the local file system
                // source. Null references and other sources are skipped silently.
                if (reference != null && reference.DataSource == FileSystemDataSource.Local)
                {    
                    yield return reference;
                }
            }

            PanelZone panel = currentZone as PanelZone;
            if (panel != null && panel.OpacityBrush != null)
            {
                IDataReference reference = panel.OpacityBrush.DataReference;
                if (reference != null && reference.DataSource == FileSystemDataSource.Local)
                {
                    yield return reference;
                }
            }

            // All casts are taken up front, but only the first non-null one in the chain below is
            // used. The order of the else-if branches therefore decides which properties are read
            // if a zone matches more than one type.
            MediaZone mediaZone = currentZone as MediaZone;
            ImageZone imageZone = currentZone as ImageZone;
            WebZone webZone = currentZone as WebZone;
            WebZoneModern webZoneModern = currentZone as WebZoneModern;
            MapZone mapZone = currentZone as MapZone;
            DirectoryZone directoryZone = currentZone as DirectoryZone;
            PdfZone pdfZone = currentZone as PdfZone;
            ClockZone clockZone = currentZone as ClockZone;

            if (mediaZone != null)
            {
                if (mediaZone.Source == null)
                { 
                    // Ending the iterator here has the same effect as skipping this zone's source,
                    // because this branch is the last work the method does. References already
                    // yielded from children and brushes are kept.
                    yield break;
                }

                // The cast throws InvalidCastException if the source object does not implement
                // IReferenceExpression, and that exception ends the enumeration.
                IDataReference reference = ((IReferenceExpression)mediaZone.Source).DataReference;
                if (reference != null && reference.DataSource == FileSystemDataSource.Local)
                {
                    yield return reference;
                }
            }
            else if (imageZone != null)
            {
                if (imageZone.Source == null)
                {
                    yield break;
                }

                IDataReference reference = ((IReferenceExpression)imageZone.Source).DataReference;
                if (reference != null && reference.DataSource == FileSystemDataSource.Local)
                {
                    yield return reference;
                }
            }
            else if (webZone != null)
            {
                if (webZone.Source == null)
                {
                    yield break;
                }

                IDataReference reference = ((IReferenceExpression)webZone.Source).DataReference;
                if (reference != null && reference.DataSource == FileSystemDataSource.Local)
                {
                    yield return reference;
                }
            }
            else if (webZoneModern != null)
            {
                if (webZoneModern.Source == null)
                {
                    yield break;
                }

                IDataReference reference = ((IReferenceExpression)webZoneModern.Source).DataReference;
                if (reference != null && reference.DataSource == FileSystemDataSource.Local)
                {
                    yield return reference;
                }
            }
            else if (mapZone != null)
            {
                // The four map sources are checked one by one without a yield break. A missing
                // start image still lets the stop, filter-result and map sources be reported, in
                // that order.
                if (mapZone.RouteStartImageSource != null)
                {
                    IDataReference reference = ((IReferenceExpression)mapZone.RouteStartImageSource).DataReference;
                    if (reference != null && reference.DataSource == FileSystemDataSource.Local)
                    {
                        yield return reference;
                    }
                }
                if (mapZone.RouteStopImageSource != null)
                {
                    IDataReference reference = ((IReferenceExpression)mapZone.RouteStopImageSource).DataReference;
                    if (reference != null && reference.DataSource == FileSystemDataSource.Local)
                    {
                        yield return reference;
                    }
                }
                if (mapZone.MapFilterResultImageSource != null)
                {
                    IDataReference reference = ((IReferenceExpression)mapZone.MapFilterResultImageSource).DataReference;
                    if (reference != null && reference.DataSource == FileSystemDataSource.Local)
                    {
                        yield return reference;
                    }
                }
                if (mapZone.MapSource != null)
                {
                    IDataReference reference = ((IReferenceExpression)mapZone.MapSource).DataReference;
                    if (reference != null && reference.DataSource == FileSystemDataSource.Local)
                    {
                        yield return reference;
                    }
                }
            }
            else if (directoryZone != null)
            {
                if (directoryZone.Source == null)
                {
                    yield break;
                }

                IDataReference reference = ((IReferenceExpression)directoryZone.Source).DataReference;
                if (reference != null && reference.DataSource == FileSystemDataSource.Local)
                {
                    yield return reference;
                }
            }
            else if (pdfZone != null)
            {
                if (pdfZone.Source == null)
                {
                    yield break;
                }

                IDataReference reference = ((IReferenceExpression)pdfZone.Source).DataReference;
                if (reference != null && reference.DataSource == FileSystemDataSource.Local)
                {
                    yield return reference;
                }
            }
            else if (clockZone != null)
            {
                // The five clock images are gathered into an array so one loop can test them all.
                // For example, with only the face and the hour hand set to local files, two
                // references are yielded, face first.
                IMediaSelector[] mediaSelectors = new IMediaSelector[] { clockZone.CustomClockFaceImage, clockZone.CustomClockCenterImage, 
                    clockZone.HandHourImage, clockZone.HandMinuteImage, clockZone.HandSecondImage };

                foreach (IMediaSelector reference in mediaSelectors)
                {
                    // These selectors expose DataReference directly, so no IReferenceExpression
                    // cast is needed. Null entries and null references are skipped.
                    if (reference != null && reference.DataReference != null && 
                        reference.DataReference.DataSource == FileSystemDataSource.Local)
                    {
                        yield return reference.DataReference;
                    }
                }
            }
        }

        #endregion
    }
}
