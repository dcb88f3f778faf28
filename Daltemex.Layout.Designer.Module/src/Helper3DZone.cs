/*
 * Wraps one zone in a 3D scene zone that takes over its position, size and timing in the parent,
 * and unwraps it again. Create3DZone moves the zone's offsets onto the scene and zeroes them on
 * the zone. Ungroup3DZone copies the scene's offsets back and returns each wrapped zone to the
 * parent, dropping other elements such as the light.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Media3D;

namespace Daltemex.Presentation.Design
{
    public static class Helper3DZone
    {
        public static SceneZone Create3DZone(BaseZone zoneToWrap, string name)
        {
            ContainerZone zonesParent = zoneToWrap.Parent;
            //Start by removing the zone from the parent region
            zonesParent.Children.Remove(zoneToWrap);

            SceneZone scene3D = new SceneZone()
            {
                Left = zoneToWrap.Left,
                Top = zoneToWrap.Top,
                Width = zoneToWrap.Width,
                Height = zoneToWrap.Height,
                BeginTime = zoneToWrap.BeginTime,
                Duration = zoneToWrap.Duration
            };

            //Zero some coordinates.
            zoneToWrap.Left = 0;
            zoneToWrap.Top = 0;
            // The zone now sits at the scene's origin, both in space and along the time axis.
            zoneToWrap.BeginTime = TimeSpan.Zero;

            scene3D.Name = name;
            scene3D.Children.Add(new AmbientLightSceneElement());
            scene3D.Children.Add(new ZoneSceneElement(zoneToWrap));

            //Lastly add it to the region.
            zonesParent.Children.Add(scene3D);

            return scene3D;
        }

        public static void Ungroup3DZone(SceneZone scene)
        {
            ContainerZone parent = scene.Parent;
            parent.Children.Remove(scene);

            // Copy the children before clearing the scene so they can still be walked afterwards.
            List<SceneElement> sceneElements = scene.Children.ToList();
            scene.Children.Clear();

            foreach (SceneElement sceneElement in sceneElements)
            {
                ZoneSceneElement zoneSceneElement = sceneElement as ZoneSceneElement;
                if (zoneSceneElement != null)
                {
                    BaseZone zone = zoneSceneElement.Zone;

                    // Width and Height are left as they are; only position and start time come
                    // back from the scene.
                    zone.Left = scene.Left;
                    zone.Top = scene.Top;
                    zone.BeginTime = scene.BeginTime;

                    parent.Children.Add(zone);
                }
            }
        }
    }
}
