using System.Windows;

namespace Daltemex.Controls
{
    /// <summary>
    /// A property item that edits one value: Initialize reads it from its source (GetSourceValue), an edit of Value
    /// marks the item modified, Commit makes sure the source exists and writes Value to it (CommitSourceValue),
    /// Rollback reads it again. Editor is the template that edits Value; Format is the value's format (for choice
    /// values, the choices). Changes made between BeginUpdate and EndUpdate are not edits.
    /// </summary>
    public abstract class EditPropertyItem : PropertyItem
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(EditPropertyItem), new UIPropertyMetadata(null, ValuePropertyChanged));

        public static readonly DependencyProperty NameProperty = DependencyProperty.Register(
            "Name", typeof(string), typeof(EditPropertyItem), new UIPropertyMetadata(null));

        public static readonly DependencyProperty EditorProperty = DependencyProperty.Register(
            "Editor", typeof(DataTemplate), typeof(EditPropertyItem), new UIPropertyMetadata(null));

        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(
            "Format", typeof(string), typeof(EditPropertyItem), new UIPropertyMetadata(null));

        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
            "IsEnabled", typeof(bool), typeof(EditPropertyItem), new UIPropertyMetadata(true));

        public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.Register(
            "IsFocused", typeof(bool), typeof(EditPropertyItem), new UIPropertyMetadata(false));

        private int _updateCount;

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public DataTemplate Editor
        {
            get { return (DataTemplate)GetValue(EditorProperty); }
            set { SetValue(EditorProperty, value); }
        }

        public string Format
        {
            get { return (string)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        public bool IsFocused
        {
            get { return (bool)GetValue(IsFocusedProperty); }
            set { SetValue(IsFocusedProperty, value); }
        }

        /// <summary>Starts changes that are not edits (nested calls count).</summary>
        public void BeginUpdate()
        {
            _updateCount++;
        }

        public void EndUpdate()
        {
            if (_updateCount > 0)
            {
                _updateCount--;
            }
        }

        /// <summary>Reads Value from the source; the item is then unmodified.</summary>
        protected virtual void Initialize()
        {
            BeginUpdate();
            try
            {
                Value = GetSourceValue();
            }
            finally
            {
                EndUpdate();
            }
            IsModified = false;
        }

        protected abstract object GetSourceValue();

        protected abstract void CommitSourceValue(object value);

        /// <summary>Creates the value's place in the source before it is written; nothing by default.</summary>
        protected virtual void EnsureSourceExists()
        {
        }

        /// <summary>Called after each edit of Value.</summary>
        protected virtual void OnValueChanged(object value)
        {
        }

        protected override void CommitOperation()
        {
            EnsureSourceExists();
            CommitSourceValue(Value);
        }

        protected override void RollBackOperation()
        {
            Initialize();
        }

        private static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (EditPropertyItem)d;
            if (item._updateCount == 0)
            {
                item.IsModified = true;
                item.UpdateOnCommit = true;
                item.OnValueChanged(e.NewValue);
            }
        }
    }
}
