/*
 * Animates one node toward a target taken from a tree of movements. Each target is its parent's
 * target plus a polar offset, and a movement without a parent targets the origin. Destination is a
 * cached value, so a parent's target must be computed, through ParentLink or BeginAnimation,
 * before its children compute theirs.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Daltemex.Controls
{
    class NodeMovement
    {
        private Point _CacheDestination;
        private PolarCoordinate _PolarCoordinates;

        public Node Node { get; set; }

        public Point Destination
        {
            get { return this._CacheDestination; }
        }

        public NodeMovement Parent { get; set; }

        public PolarCoordinate ParentLink
        {
            get { return this._PolarCoordinates; }
            set
            {
                _PolarCoordinates = value;
                this._CacheDestination = (Parent != null ? Parent.Destination + this._PolarCoordinates : new Point());
            }
        }

        public void BeginAnimation()
        {
            Point current = this.Node.Location;
            // Recomputed here so that a parent target updated after ParentLink was set is still
            // picked up.
            this._CacheDestination = (Parent != null ? Parent.Destination + this._PolarCoordinates : new Point());
            Vector distance = _CacheDestination - current;

            PointAnimationUsingKeyFrames animation = new PointAnimationUsingKeyFrames();
            animation.KeyFrames.Add(new LinearPointKeyFrame(current, KeyTime.FromPercent(0)));
            // The path overshoots to 105% of the distance, falls back to 97.5%, rises to 101.5%,
            // and then settles on the target, giving a small bounce.
            animation.KeyFrames.Add(new LinearPointKeyFrame(current + distance * 1.05, KeyTime.FromPercent(0.7)));
            animation.KeyFrames.Add(new LinearPointKeyFrame(current + distance * 0.975, KeyTime.FromPercent(0.8)));
            animation.KeyFrames.Add(new LinearPointKeyFrame(current + distance * 1.015, KeyTime.FromPercent(0.92)));
            animation.KeyFrames.Add(new LinearPointKeyFrame(this._CacheDestination, KeyTime.FromPercent(1)));
            animation.AccelerationRatio = 0.8;
            animation.DecelerationRatio = 0.2;
            
            DoubleAnimation fadeInAnimation = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(1)));
            this.Node.BeginAnimation(UIElement.OpacityProperty, fadeInAnimation);
            
            // Duration grows with the square root of the distance: 500 units gives sqrt(500 / 125)
            // = 2 seconds, and zero distance gives a zero duration.
            animation.Duration = new Duration(TimeSpan.FromSeconds(Math.Sqrt(distance.Length / Node.Acceleration)));
            this.Node.BeginAnimation(Node.LocationProperty, animation);
        }
    }
}
