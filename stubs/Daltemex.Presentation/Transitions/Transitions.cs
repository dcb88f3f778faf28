// Stand-in for the layout engine's transitions (Daltemex.Presentation.Transitions), beside their settings
// (TransitionProperties.cs): the cut (no transition), the random pick, the transition drawn by an effect, and the
// library the modules initialise at their start.
using System;
using System.Linq;
using System.Windows;

namespace Daltemex.Presentation.Transitions
{
    public enum BlindsDirection
    {
        Horizontal,
        Vertical
    }

    public enum RevealDirection
    {
        Left,
        Right,
        Up,
        Down
    }

    public abstract partial class Transition
    {
        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract partial class TransitionEffect
    {
        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>No transition: the content is replaced at once.</summary>
    public class CutTransition : Transition
    {
        public static readonly CutTransition Instance = new CutTransition();
    }

    /// <summary>A transition effect picked at random each time.</summary>
    public class RandomEffectTransition : Transition
    {
        public static readonly RandomEffectTransition Instance = new RandomEffectTransition();
    }

    /// <summary>A transition drawn by a transition effect.</summary>
    [System.Windows.Markup.ContentProperty("Effect")]
    public class EffectTransition : Transition
    {
        public static readonly DependencyProperty EffectProperty = PropertyManager.Register<TransitionEffect>("Effect", typeof(EffectTransition));

        public EffectTransition()
        {
        }

        public EffectTransition(TransitionEffect effect)
        {
            Effect = effect;
        }

        public TransitionEffect Effect { get { return (TransitionEffect)GetValue(EffectProperty); } set { SetValue(EffectProperty, value); } }
    }

    /// <summary>The transitions and transition effects a player knows (their types, found once).</summary>
    public static class TransitionLibrary
    {
        static Type[] _Types;

        public static Type[] Types
        {
            get { return _Types ?? (_Types = Find()); }
        }

        public static void Initialize()
        {
            _Types = Find();
        }

        static Type[] Find()
        {
            return typeof(Transition).Assembly.GetTypes()
                .Where(t => !t.IsAbstract && (typeof(Transition).IsAssignableFrom(t) || typeof(TransitionEffect).IsAssignableFrom(t)))
                .ToArray();
        }
    }
}
