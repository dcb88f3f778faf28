/*
 * Shows an IGroupProgress and, while HideOnComplete is true, fades itself out once that progress
 * completes. Setting Progress hooks the progress's Complete event, or starts the fade at once when
 * Progress already equals 1. If the pointer is over the bar, the fade waits for the mouse to
 * leave, tracked by _CloseOnLeave. The fade is an opacity animation that starts after 1 second and
 * runs for 2. When it finishes, the bar collapses and gets its opacity back. A new progress, or
 * the pointer entering, cancels the fade and makes the bar visible again.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

using Daltemex.Common;

#endregion

namespace Daltemex.Controls
{
  [TemplatePart(Name = PopupName, Type = typeof(Popup))]
  public sealed class ProgressStatusBar : Control
  {
    #region DependencyProperties

    public static readonly DependencyProperty ProgressProperty =
      DependencyProperty.Register(nameof(Progress), typeof(IGroupProgress), typeof(ProgressStatusBar),
        new FrameworkPropertyMetadata(null, ProgressPropertyChanged));

    public static readonly DependencyProperty ProgressTemplateProperty =
      DependencyProperty.Register(nameof(ProgressTemplate), typeof(DataTemplate), typeof(ProgressStatusBar));

    public static readonly DependencyProperty ProgressTemplateSelectorProperty =
      DependencyProperty.Register(nameof(ProgressTemplateSelector), typeof(DataTemplateSelector), typeof(ProgressStatusBar));

    #endregion

    #region PropertyNames

    private const string PopupName = "PART_Popup";

    #endregion

    #region Propeties

    /// <summary>
    ///   Gets / Sets the grouped progress to display in this status bar.
    /// </summary>
    public IGroupProgress Progress
    {
      get { return (IGroupProgress)GetValue(ProgressProperty); }

      set { SetValue(ProgressProperty, value); }
    }

    /// <summary>
    ///   Gets / Sets the template used to display the progress.
    /// </summary>
    public DataTemplate ProgressTemplate
    {
      get { return (DataTemplate)GetValue(ProgressTemplateProperty); }

      set { SetValue(ProgressTemplateProperty, value); }
    }

    /// <summary>
    ///   Gets / Sets the template selector used to display the progress.
    /// </summary>
    public DataTemplateSelector ProgressTemplateSelector
    {
      get { return (DataTemplateSelector)GetValue(ProgressTemplateSelectorProperty); }

      set { SetValue(ProgressTemplateSelectorProperty, value); }
    }

    #endregion

    #region EventHandlers

    private static void ProgressPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var statusBar = d as ProgressStatusBar;

      statusBar.OnProgressChanged(e.NewValue as IGroupProgress, e.OldValue as IGroupProgress);
    }

    private void OnProgressChanged(IGroupProgress newProgress, IGroupProgress oldProgress)
    {
      // A close deferred for the previous progress no longer applies to the new one.
      this._CloseOnLeave = false;

      if (this.HideOnComplete)
      {
        if (oldProgress != null)
          oldProgress.Complete -= this.ProgressComplete;

        if (newProgress != null)
        {
          if (this._IsHiding)
            this.CancelHide();

          // A progress already at 1 is treated as complete right away instead of waiting for its
          // Complete event.
          if (newProgress.Progress == 1)
          {
            if (!this.IsMouseOver)
              this.StartHide();
            else
              this._CloseOnLeave = true;
          }
          else
            newProgress.Complete += this.ProgressComplete;
        }
      }
    }

    /// <summary>
    /// Completion hides the bar unless the pointer is over it; in that case the fade starts when
    /// the mouse leaves.
    /// </summary>
    private void ProgressComplete(object sender, EventArgs e)
    {
      if (!this.IsMouseOver)
        this.StartHide();
      else
        this._CloseOnLeave = true;
    }

    #endregion

    #region Overrides

    protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
    {
      if (this._CloseOnLeave)
        this.StartHide();

      // The flag is cleared in both cases, so each deferred close runs at most once.
      this._CloseOnLeave = false;

      base.OnMouseLeave(e);
    }

    protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
    {
      if (this._IsHiding)
      {
        // Hovering over a fading bar restores it, and setting the flag restarts the whole fade
        // when the pointer leaves.
        this.CancelHide();
        this._CloseOnLeave = true;
      }

      base.OnMouseEnter(e);
    }

    #endregion

    #region HideOnComplete

    public static readonly DependencyProperty HideOnCompleteProperty =
      DependencyProperty.Register(nameof(HideOnComplete), typeof(bool), typeof(ProgressStatusBar), new UIPropertyMetadata(true, HideOnCompletePropertyChanged));

    public bool HideOnComplete
    {
      get { return (bool)GetValue(HideOnCompleteProperty); }
      set { SetValue(HideOnCompleteProperty, value); }
    }

    private static void HideOnCompletePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var statusBar = d as ProgressStatusBar;

      statusBar.OnHideOnCompleteChanged((bool)e.NewValue);
    }

    /// <summary>
    /// Only the Complete subscription of the current Progress is switched; setting the flag does
    /// not hide or show the bar by itself.
    /// </summary>
    private void OnHideOnCompleteChanged(bool newValue)
    {
      var progress = this.Progress;

      if (progress != null)
      {
        if (newValue)
          progress.Complete += this.ProgressComplete;
        else
          progress.Complete -= this.ProgressComplete;
      }
    }

    #endregion

    #region StartHide

    static ProgressStatusBar()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressStatusBar), new FrameworkPropertyMetadata(typeof(ProgressStatusBar)));
    }

    private bool _CloseOnLeave;
    private bool _IsHiding;
    private AnimationClock _HidingClock;
    private double _OriginalOpacity;
    /// <summary>
    /// Timeline: StartHide at t=0, fade begins at t=1 s, opacity reaches 0 and the bar collapses at
    /// t=3 s.
    /// </summary>
    private static readonly TimeSpan HideBeginTime = TimeSpan.FromSeconds(1);
    private static readonly TimeSpan HideDuration = TimeSpan.FromSeconds(2);

    private void StartHide()
    {
      // The pre-fade opacity is saved so that collapsing or cancelling can put it back.
      this._OriginalOpacity = this.Opacity;

      // No From value is set, so the fade starts at the current opacity.
      var animation = new DoubleAnimation(0, new Duration(HideDuration));
      animation.BeginTime = HideBeginTime;

      this._HidingClock = animation.CreateClock();
      this._HidingClock.Completed += this._HidingClock_Completed;

      // SnapshotAndReplace replaces any animation already running on Opacity.
      this.ApplyAnimationClock(OpacityProperty, this._HidingClock, HandoffBehavior.SnapshotAndReplace);

      this._IsHiding = true;
    }

    private void _HidingClock_Completed(object sender, EventArgs e)
    {
      this._HidingClock.Completed -= this._HidingClock_Completed;

      this.Visibility = Visibility.Collapsed;
      // Opacity is restored after collapsing, so the bar is at full opacity the next time it
      // becomes visible.
      this.Opacity = this._OriginalOpacity;
    }

    private void CancelHide()
    {
      this._HidingClock.Completed -= this._HidingClock_Completed;

      // Removing the clock stops the animation from overriding Opacity, so the local value set
      // below takes effect.
      this.ApplyAnimationClock(OpacityProperty, null, HandoffBehavior.SnapshotAndReplace);

      this._IsHiding = false;
      this.Opacity = this._OriginalOpacity;
      this.Visibility = Visibility.Visible;
    }

    #endregion
  }
}
