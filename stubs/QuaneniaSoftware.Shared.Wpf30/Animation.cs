// Stand-in for the vendor shared base's content transitions (QuaneniaSoftware.Windows.Media.Animation): a content
// control that asks a selector for the transition between old and new content. The stand-in draws no animation.
using System.Windows;
using System.Windows.Controls;

namespace QuaneniaSoftware.Windows.Media.Animation {

	/// <summary>A transition between the old and the new content of a <see cref="TransitionPresenter"/>.</summary>
	public abstract class Transition : DependencyObject {
	}

	/// <summary>Chooses the transition for a change of content.</summary>
	public abstract class TransitionSelector {
		public abstract Transition SelectTransition(TransitionPresenter presenter, object oldContent, object newContent);
	}

	/// <summary>The method a <see cref="DelegateTransitionSelector"/> calls.</summary>
	public delegate Transition SelectTransitionCallback(TransitionPresenter presenter, object oldContent, object newContent);

	/// <summary>A transition selector that asks its <see cref="Callback"/>.</summary>
	public class DelegateTransitionSelector : TransitionSelector {

		public SelectTransitionCallback Callback { get; set; }

		public override Transition SelectTransition(TransitionPresenter presenter, object oldContent, object newContent) {
			return Callback != null ? Callback(presenter, oldContent, newContent) : null;
		}
	}

	/// <summary>Presents content; on a change of content it picks the transition to use, unless transitions are suspended.</summary>
	public class TransitionPresenter : ContentControl {

		public static readonly DependencyProperty IsTransitioningSuspendedProperty = DependencyProperty.RegisterAttached("IsTransitioningSuspended", typeof(bool), typeof(TransitionPresenter), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

		public static readonly DependencyProperty TransitionProperty = DependencyProperty.Register("Transition", typeof(Transition), typeof(TransitionPresenter), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty TransitionSelectorProperty = DependencyProperty.Register("TransitionSelector", typeof(TransitionSelector), typeof(TransitionPresenter), new FrameworkPropertyMetadata(null));

		public static bool GetIsTransitioningSuspended(DependencyObject obj) {
			return (bool)obj.GetValue(IsTransitioningSuspendedProperty);
		}

		public static void SetIsTransitioningSuspended(DependencyObject obj, bool value) {
			obj.SetValue(IsTransitioningSuspendedProperty, value);
		}

		/// <summary>Gets or sets the transition used when the selector gives none.</summary>
		public Transition Transition {
			get { return (Transition)GetValue(TransitionProperty); }
			set { SetValue(TransitionProperty, value); }
		}

		public TransitionSelector TransitionSelector {
			get { return (TransitionSelector)GetValue(TransitionSelectorProperty); }
			set { SetValue(TransitionSelectorProperty, value); }
		}

		/// <summary>Gets the transition picked for the last change of content, or <c>null</c>.</summary>
		public Transition ActiveTransition { get; private set; }

		protected override void OnContentChanged(object oldContent, object newContent) {
			base.OnContentChanged(oldContent, newContent);
			Transition transition = null;
			if (!GetIsTransitioningSuspended(this)) {
				TransitionSelector selector = TransitionSelector;
				transition = selector != null ? selector.SelectTransition(this, oldContent, newContent) : null;
				if (transition == null)
					transition = Transition;
			}
			ActiveTransition = transition;
		}
	}
}
