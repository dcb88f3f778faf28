namespace Daltemex.Presentation.Design
{
	using System;
	using System.Windows.Media.Animation;

	/// <summary>
	/// The members of ITimelineManager that add a timeline under another and take it away again (the timeline editor's
	/// animations under a zone's timeline); the layout counts as modified.
	/// </summary>
	internal sealed partial class LayoutDesigner
	{
		public void AddChildTimeline(ParallelTimeline parent, Timeline child)
		{
			if (parent == null)
				throw new ArgumentNullException(nameof(parent));
			if (child == null)
				throw new ArgumentNullException(nameof(child));
			parent.Children.Add(child);
			if (CurrentDesign != null)
				CurrentDesign.IsModified = true;
			OnVisualTreeModified(false);
		}

		public void RemoveChildTimeline(ParallelTimeline parent, Timeline child)
		{
			if (parent == null)
				throw new ArgumentNullException(nameof(parent));
			if (child == null)
				throw new ArgumentNullException(nameof(child));
			if (parent.Children.Remove(child))
			{
				if (CurrentDesign != null)
					CurrentDesign.IsModified = true;
				OnVisualTreeModified(false);
			}
		}
	}
}
