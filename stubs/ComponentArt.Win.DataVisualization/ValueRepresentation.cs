// Stand-in for the ComponentArt cylinder gauge's value display (namespace
// ComponentArt.Win.DataVisualization.Gauges.Cylinder, which 044 imports beside its gauge zone's
// CylinderValueRepresentation property): the value shown as is, as a percentage, or hidden. The names
// are those 025's LocalizedValueRepresentationConverter finds resources for.
namespace ComponentArt.Win.DataVisualization.Gauges.Cylinder
{
    public enum ValueRepresentation
    {
        Value,
        Percentage,
        Hide
    }
}
