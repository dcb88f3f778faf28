using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuaneniaSoftware.Windows.Media.Animation;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {
		/// <summary>
		/// Provides the base class for calendar views that animate transitions between dates.
		/// </summary>
		[DesignTimeVisible(false)]
		public abstract class ViewBase : ViewContentControlBase, ICalendarRefreshable {
			
			// Static fields
			
			/// <summary>Identifies the <see cref="AreTransitionAnimationsEnabled"/> dependency property.</summary>
			public static readonly DependencyProperty AreTransitionAnimationsEnabledProperty = MonthCalendar.AreTransitionAnimationsEnabledProperty.AddOwner(typeof(ViewBase));

			/// <summary>Identifies the <see cref="BackwardTransition"/> dependency property.</summary>
			public static readonly DependencyProperty BackwardTransitionProperty = DependencyProperty.Register("BackwardTransition", typeof(Transition), typeof(ViewBase), new FrameworkPropertyMetadata(null));

			/// <summary>Identifies the <see cref="ForwardTransition"/> dependency property.</summary>
			public static readonly DependencyProperty ForwardTransitionProperty = DependencyProperty.Register("ForwardTransition", typeof(Transition), typeof(ViewBase), new FrameworkPropertyMetadata(null));

			/// <summary>Identifies the <see cref="PreviousDate"/> dependency property.</summary>
			public static readonly DependencyProperty PreviousDateProperty;

			/// <summary>Identifies the <see cref="TransitionSelector"/> dependency property.</summary>
			public static readonly DependencyProperty TransitionSelectorProperty;
			
			// Dependency property registration
			private static readonly DependencyPropertyKey PreviousDatePropertyKey = DependencyProperty.RegisterReadOnly("PreviousDate", typeof(DateTime), typeof(ViewBase), new FrameworkPropertyMetadata(DateTime.Today));
			private static readonly DependencyPropertyKey TransitionSelectorPropertyKey = DependencyProperty.RegisterReadOnly("TransitionSelector", typeof(TransitionSelector), typeof(ViewBase), new FrameworkPropertyMetadata(null));

			/// <summary>
			/// Initializes the type.
			/// </summary>
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
			static ViewBase() {
				PreviousDateProperty = PreviousDatePropertyKey.DependencyProperty;
				TransitionSelectorProperty = TransitionSelectorPropertyKey.DependencyProperty;

				KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(ViewBase), new FrameworkPropertyMetadata(KeyboardNavigationMode.None));
				FocusableProperty.OverrideMetadata(typeof(ViewBase), new FrameworkPropertyMetadata(false));
			}
			
			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			protected ViewBase() {
				this.TransitionSelector = new DelegateTransitionSelector {
					Callback = new SelectTransitionCallback(this.SelectTransition)
				};
			}
			
			/// <summary>
			/// Immediately refreshes the ViewBase content.
			/// </summary>
			public virtual void Refresh() {}

			/// <summary>
			/// Gets or sets whether transition animations are enabled for the <see cref="ViewBase"/>.
			/// </summary>
			public bool AreTransitionAnimationsEnabled {
				get { return (bool)GetValue(AreTransitionAnimationsEnabledProperty); }
				set { SetValue(AreTransitionAnimationsEnabledProperty, value); }
			}

			/// <summary>
			/// Gets or sets the <see cref="Transition"/> that will be used for backward animation.
			/// </summary>
			public Transition BackwardTransition {
				get { return (Transition)GetValue(BackwardTransitionProperty); }
				set { SetValue(BackwardTransitionProperty, value); }
			}

			/// <summary>
			/// Gets or sets the <see cref="Transition"/> that will be used for forward animation.
			/// </summary>
			public Transition ForwardTransition {
				get { return (Transition)GetValue(ForwardTransitionProperty); }
				set { SetValue(ForwardTransitionProperty, value); }
			}

			/// <summary>
			/// Called when the <c>Date</c> property value changes.
			/// </summary>
			protected override void OnDateChanged(DateTime oldValue, DateTime newValue) {
				base.OnDateChanged(oldValue, newValue);
				this.PreviousDate = oldValue;
			}

			/// <summary>
			/// Gets the previous date.
			/// </summary>
			public DateTime PreviousDate {
				get { return (DateTime)GetValue(PreviousDateProperty); }
				private set { SetValue(PreviousDatePropertyKey, value); }
			}

			/// <summary>
			/// Gets or sets the <see cref="TransitionSelector"/> assigned to the instance.
			/// </summary>
			public TransitionSelector TransitionSelector {
				get { return (TransitionSelector)GetValue(TransitionSelectorProperty); }
				protected set { SetValue(TransitionSelectorPropertyKey, value); }
			}

			/// <summary>
			/// Returns the transition used to animate the current view.
			/// </summary>
			/// <param name="presenter">The presenter the transition applies to.</param>
			/// <param name="oldContent">The old content or <see langword="null"/>.</param>
			/// <param name="newContent">The new content or <see langword="null"/>.</param>
			/// <returns>The transition animation or <see langword="null"/> if none should be applied.</returns>
			private Transition SelectTransition(TransitionPresenter presenter, object oldContent, object newContent) {
				if (this.AreTransitionAnimationsEnabled) {
					if (this.PreviousDate < this.Date)
						return this.ForwardTransition;
					else if (this.PreviousDate > this.Date)
						return this.BackwardTransition;
				}

				return null;
			}
		}
}
