// Stand-in for the layout engine's 3D scene elements (Daltemex.Presentation.Media3D): the elements of a 3D scene zone
// (a zone shown on a plane, the scene's lights) with the settings the designers edit. Nothing is rendered in 3D.
using System;
using System.Windows;
using System.Windows.Media;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Media3D
{
    public abstract partial class SceneElement : Freezable
    {
        public static readonly DependencyProperty NameProperty = PropertyManager.Register<string>("Name", typeof(SceneElement));

        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>A zone placed in the scene, turned about the three axes.</summary>
    public class ZoneSceneElement : SceneElement
    {
        public static readonly DependencyProperty ZoneProperty = PropertyManager.Register<BaseZone>("Zone", typeof(ZoneSceneElement));
        public static readonly DependencyProperty RotationXAxisProperty = PropertyManager.Register<double>("RotationXAxis", typeof(ZoneSceneElement));
        public static readonly DependencyProperty RotationYAxisProperty = PropertyManager.Register<double>("RotationYAxis", typeof(ZoneSceneElement));
        public static readonly DependencyProperty RotationZAxisProperty = PropertyManager.Register<double>("RotationZAxis", typeof(ZoneSceneElement));

        public ZoneSceneElement() { }

        /// <summary>An element showing the zone in the scene.</summary>
        public ZoneSceneElement(BaseZone zone)
        {
            Zone = zone;
        }

        public BaseZone Zone { get { return (BaseZone)GetValue(ZoneProperty); } set { SetValue(ZoneProperty, value); } }

        public double RotationXAxis { get { return (double)GetValue(RotationXAxisProperty); } set { SetValue(RotationXAxisProperty, value); } }

        public double RotationYAxis { get { return (double)GetValue(RotationYAxisProperty); } set { SetValue(RotationYAxisProperty, value); } }

        public double RotationZAxis { get { return (double)GetValue(RotationZAxisProperty); } set { SetValue(RotationZAxisProperty, value); } }
    }

    /// <summary>The scene's ambient light.</summary>
    public class AmbientLightSceneElement : SceneElement
    {
        public static readonly DependencyProperty ColorProperty = PropertyManager.Register<Color>("Color", typeof(AmbientLightSceneElement), Colors.White);

        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }
    }
}
