/*
 * Lays out Node children as a radial tree around the selected node and starts their animations.
 * ArrangeOverride first gives every Node the same rectangle; then, when one is selected,
 * UpdateWeightings scores each subtree, PlaceChildren recursively gives each visible node a polar
 * link from its parent, and up to two passes push apart nodes that are too close by lengthening
 * links along their parent chains. _NodeMovements and weightings are shared by these steps, and
 * weightings must be filled before PlaceChildren reads them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Controls
{
    internal class WebPanel : Panel
{
#region Private Member Variabls
/// <summary>
/// One movement record per laid-out node; GetClosestNode and the animation loop both scan it.
/// </summary>
private Dictionary<Node, NodeMovement> _NodeMovements = new Dictionary<Node, NodeMovement>();
#endregion

#region Constructor
public WebPanel()
{
}
#endregion

#region Dependency Properties
/// <summary>
/// Registered with a null default; the layout methods here never read it.
/// </summary>
public static readonly DependencyProperty SortProperty = DependencyProperty.Register("Sort", typeof(Comparison<Node>), typeof(WebPanel), new UIPropertyMetadata(null));

public Comparison<Node> Sort
{
 get { return (Comparison<Node>)GetValue(SortProperty); }
 set { SetValue(SortProperty, value); }
}
#endregion

#region Methods
protected override Size ArrangeOverride(Size finalSize)
{
 Node selectedNode = null;
 foreach (UIElement element in this.InternalChildren) {
   if (element is Node) {
     Node node = element as Node;
     if (node.IsSelected)
     {
         selectedNode = node;
     }
     // Every Node gets this same rectangle, centred horizontally on the panel origin and 16 above
     // it, sized from the DesiredSize set in MeasureOverride.
     node.Arrange(new Rect(-element.DesiredSize.Width / 2, -16, element.DesiredSize.Width, element.DesiredSize.Height));
    }
  }

 // With no selected node, the records stay as they are and no animation starts.
 if (selectedNode != null)
 {
     this._NodeMovements.Clear();
     NodeMovement selected;
     if (_NodeMovements.ContainsKey(selectedNode))
     {
         selected = _NodeMovements[selectedNode];
     }
     else
     {

         selected = new NodeMovement();
         selected.Node = selectedNode;
         _NodeMovements.Add(selectedNode, selected);
     }
     // The selected node becomes the root: it has no parent and a default link.
     selected.Parent = null;
     selected.ParentLink = new PolarCoordinate();
     // Must run before PlaceChildren, which indexes weightings for every node it places.
     UpdateWeightings(selectedNode);
     PlaceChildren(selected);

     List<NodeMovement> overlappers = new List<NodeMovement>(_NodeMovements.Values);
     // At most two passes. A record whose nearest neighbour is at least minDistance away leaves
     // the list; otherwise that neighbour joins the list and the pair is pushed apart. The index
     // decrement keeps the entry after a removal from being skipped.
     for (int i = 0; i < 2 && overlappers.Count != 0; i++)
     {
         for (int nodeCount = 0; nodeCount < overlappers.Count; nodeCount++)
         {
             NodeMovement node = overlappers[nodeCount];
             PolarCoordinate distance;
             NodeMovement closestNode = this.GetClosestNode(node, out distance);

             // When there is only one record, GetClosestNode returns an infinite radius, so that
             // record is dropped here.
             if (distance.Radius < minDistance)
             {
                 if (!overlappers.Contains(closestNode))
                 {
                     overlappers.Add(closestNode);
                 }
                 SeperateNodes(node, closestNode, distance);
             }
             else
             {
                 overlappers.RemoveAt(nodeCount);
                 nodeCount--;
             }
         }
     }
     foreach (NodeMovement nodeMovement in _NodeMovements.Values)
     {
         nodeMovement.BeginAnimation();
     }
 }
 return finalSize;
}

private void SeperateNodes(NodeMovement conflictingNode, NodeMovement closestMovement, PolarCoordinate distance)
{
 // Walks up from each node to just below their common ancestor, or to both roots if they share
 // none. Shared links are excluded, because lengthening them would move both nodes the same way.
 List<NodeMovement> conflictingTrail = new List<NodeMovement>();
 NodeMovement current = conflictingNode;
 while (current != null)
 {
  conflictingTrail.Add(current);
  current = current.Parent;
 }

 List<NodeMovement> closestTrail = new List<NodeMovement>();
 current = closestMovement;
 while (current != null)
 {
  int index;
  if ((index = conflictingTrail.IndexOf(current)) != -1)
  {
   conflictingTrail.RemoveRange(index,
conflictingTrail.Count - index);
   break;
  }
  closestTrail.Add(current);
  current = current.Parent;
 }

 double totalContribution = 0;

 double[] conflictingContribs = new
double[conflictingTrail.Count];
 for (int i = 0; i < conflictingTrail.Count; i++)
 {
  PolarCoordinate parentLink = conflictingTrail[i].ParentLink;
  double contrib = -Math.Cos(parentLink.Angle - distance.Angle);
  if (contrib > 0)
  {
   totalContribution += conflictingContribs[i] = contrib;
  }
 }

 double[] closestContribs = new double[closestTrail.Count];
 for (int i = 0; i < closestTrail.Count; i++)
 {
  PolarCoordinate parentLink = closestTrail[i].ParentLink;
  double contrib = Math.Cos(parentLink.Angle - distance.Angle);
  if (contrib > 0)
  {
   totalContribution += closestContribs[i] = contrib;
  }
 }

 // Every link that points along the separation grows by goal / totalContribution, so the
 // projections add up to goal. With distance 30, goal is 30; links with contributions 1 and 0.5
 // each grow by 20, and their projections are 20 + 10 = 30.
 double goal = optimalDistance - distance.Radius;
 for (int i = conflictingTrail.Count - 1; i >= 0; i--)
 {
  double contribution = conflictingContribs[i];
  if (contribution > 0)
  {
   NodeMovement movement = conflictingTrail[i];
   double len = contribution / totalContribution * goal / -
Math.Cos(movement.ParentLink.Angle - distance.Angle);

   movement.ParentLink = new PolarCoordinate(movement.ParentLink.Angle, movement.ParentLink.Radius + len);
  }
 }

 for (int i = closestTrail.Count - 1; i >= 0; i--)
 {
  double contribution = closestContribs[i];
  if (contribution > 0)
  {
   NodeMovement movement = closestTrail[i];
   double len = contribution / totalContribution * goal /
Math.Cos(movement.ParentLink.Angle - distance.Angle);

   movement.ParentLink = new PolarCoordinate(movement.ParentLink.Angle, movement.ParentLink.Radius + len);
  }
 }
}

/// <summary>
/// Ties keep the first record found. The angle points from node toward the closest record.
/// </summary>
private NodeMovement GetClosestNode(NodeMovement node, out PolarCoordinate distance)
{
 distance = new PolarCoordinate(0, double.PositiveInfinity);
 NodeMovement closest = null;
 foreach (NodeMovement current in _NodeMovements.Values)
 {
  if (current != node)
  {
   Vector dist = current.Destination - node.Destination;
   if (distance.Radius > dist.Length)
   {
    closest = current;
    distance = new PolarCoordinate(Math.Atan2(dist.Y, dist.X), dist.Length);
   }
  }
 }
 return closest;
}

const double WeightingFactor = 3;
const double optimalDistance = 60;
const double minDistance = 40;
IDictionary<Node, double> weightings;
public double Distance = 80;

private void UpdateWeightings(Node node)
{
 weightings = new Dictionary<Node, double>();
 GetWeighting(node, null);
}

private void PlaceChildren(NodeMovement nodeMovement)
{
 double parentWeight = nodeMovement.Parent == null ? 0 : GetWeighting(nodeMovement.Parent.Node, nodeMovement.Node);
 // (weight - 1) * WeightingFactor undoes GetWeighting and gives the sum of the children's weights.
 double totalWeight = (weightings[nodeMovement.Node] - 1) * WeightingFactor + parentWeight;

 // The direction back to the parent is ParentLink.Angle + PI; the parent keeps a slice centred
 // there, and the children fill the rest clockwise.
 double cumulative = -parentWeight / totalWeight * Math.PI + nodeMovement.ParentLink.Angle + Math.PI;

 foreach (Node child in nodeMovement.Node.Siblings)
 {
  if (nodeMovement.Parent != null && child == nodeMovement.Parent.Node)
  {
   continue;
  }

  if (!child.IsVisible)
  {
   continue;
  }

  double weight = weightings[child];

  // With Distance 80, a node with 3 Siblings entries and a child of weight 1 gives a length of 80
  // + 30 + 10 = 120.
  double length = (Distance + nodeMovement.Node.Siblings.Count * 10 + weight * 10);

  // Each child spans 2 * angle and is centred in its span. For a root with three leaves and a zero
  // link angle, the centres are 2PI/3, 0 and -2PI/3.
  double angle = weight / totalWeight * Math.PI;
  double center = cumulative - angle;
  NodeMovement nextMovement;
  if (_NodeMovements.ContainsKey(child))
  {
   nextMovement = _NodeMovements[child];
  }
  else
  {
   nextMovement = new NodeMovement();
   nextMovement.Node = child;
   _NodeMovements.Add(child, nextMovement);
  }
  nextMovement.Parent = nodeMovement;
  nextMovement.ParentLink = new PolarCoordinate(center, length);
  PlaceChildren(nextMovement);

  cumulative = center - angle;
 }
}

/// <summary>
/// Leaf weight is 1, and each level divides by WeightingFactor. A node with two leaf children
/// weighs 1 + 2/3. Skipping excludeNode keeps the walk moving away from where it came from.
/// </summary>
private double GetWeighting(Node nodeToWeigh, Node excludeNode)
{
 double weight = 0;

 foreach (Node node in nodeToWeigh.Siblings)
 {
  if (node != excludeNode && node.IsVisible == true)
  {
   weight += GetWeighting(node, nodeToWeigh);
  }
 }

 weight /= WeightingFactor;
 weight++;
 if (weightings.ContainsKey(nodeToWeigh))
 {
  weightings[nodeToWeigh] = weight;
 }
 else
 {
  weightings.Add(nodeToWeigh, weight);
 }
 return weight;
}

protected override Size MeasureOverride(Size availableSize)
{
 Size panelDesiredSize = new Size(double.PositiveInfinity,
double.PositiveInfinity);

 foreach (UIElement child in InternalChildren)
 {
  // Children are measured with unlimited space so that their DesiredSize is their natural size.
  // The panel itself reports a zero size.
  child.Measure(panelDesiredSize);
 }

 if (double.IsInfinity(availableSize.Width))
 {
  availableSize.Width = 0;
 }
 if (double.IsInfinity(availableSize.Height))
 {
  availableSize.Height = 0;
 }
 return new Size();
}
#endregion
}
}
