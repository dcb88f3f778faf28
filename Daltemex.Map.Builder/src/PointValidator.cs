using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;



namespace Daltemex.MapBuilder
{

    #region StaticProperty: PointValidator

    /// <summary>
    /// This class implements attached properties that pass the bounding size 
    /// of a bound element to the PointCoordValidation rule of its binding.
    /// </summary>
    public class PointValidator
    {
        #region public properties

        /// <summary>
        /// Attached property that defines the bounding size that is handed 
        /// to the PointCoordValidation rule of the source binding.
        /// </summary>
        public static readonly DependencyProperty BoundingSizeProperty;

        #endregion

        #region constructor

        /// <summary>
        /// Registers both attached properties once per AppDomain. BoundingSize defaults to
        /// Size.Empty, so a rule fed from an element that never set it receives Size.Empty.
        /// </summary>
        static PointValidator()
        {
            Type ownerType = typeof(PointValidator);
            BoundingSizeProperty = DependencyProperty.RegisterAttached("BoundingSize",
                typeof(Size), ownerType,
                new UIPropertyMetadata(Size.Empty, OnAttachedPropertyChanged));

            SourceDependencyPropertyProperty = DependencyProperty.RegisterAttached("SourceDependencyProperty",
                typeof(DependencyProperty),
                ownerType,
                new UIPropertyMetadata(null, OnSourceDependencyPropertyChanged));
        }

        #endregion

        #region AttachedProperties

        /// <summary>
        /// A null element yields Size.Empty rather than throwing, which matches the registered
        /// default.
        /// </summary>
        public static Size GetBoundingSize(DependencyObject obj)
        {
            if (obj == null)
                return Size.Empty;

            return (Size)obj.GetValue(BoundingSizeProperty);
        }

        public static void SetBoundingSize(DependencyObject obj, Size value)
        {
            if (obj == null)
                return;

            // SetCurrentValue changes the value without replacing a binding or style setter on the
            // element.
            obj.SetCurrentValue(BoundingSizeProperty, value);
        }


        #region SourceDependencyProperty Wiring
        /// <summary>
        /// Attached property which indicates the source DependencyProperty for this 
        /// validation instance. This value is only used internally
        /// </summary>
        public static readonly DependencyProperty SourceDependencyPropertyProperty;


        /// <summary>
        /// Returns the value of the SourceDependencyPropertyProperty, which
        /// indicates the Source DependencyProperty that this Validation is added
        /// to.
        /// </summary>
        public static DependencyProperty GetSourceDependencyProperty(DependencyObject obj)
        {
            if (obj == null)
                return null;

            return obj.GetValue(SourceDependencyPropertyProperty) as DependencyProperty;
        }

        /// <summary>
        /// Sets the value of the SourceDependencyPropertyProperty, which
        /// indicates the Source DependencyProperty that this Validation is added to
        /// to.
        /// </summary>
        public static void SetSourceDependencyProperty(DependencyObject obj, DependencyProperty value)
        {
            if (obj == null)
                return;

            obj.SetCurrentValue(SourceDependencyPropertyProperty, value);
        }

        /// <summary>
        /// Internally used to trigger updates of the PointCoordValidation rule
        /// when SourceDependencyProperty is set on an element that is already loaded.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        static void OnSourceDependencyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement tb = obj as FrameworkElement;

            // if the SourceDependency Property is set set the property
            DependencyProperty newProperty = e.NewValue as DependencyProperty;
            // Only pushes to the rule once the element is loaded. Before that, the Loaded handler
            // wired by OnAttachedPropertyChanged does the work.
            if (newProperty != null && tb != null && tb.IsLoaded)
            {
                // forcibly set validation properties
                SetValidationRulesProperties(tb, newProperty);
            }
        }
        #endregion

        /// <summary>
        /// Runs on every BoundingSize change. Before the element is initialized, the push is
        /// deferred until Loaded, because the binding expression may not exist yet.
        /// </summary>
        static void OnAttachedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement tb = obj as FrameworkElement;
            if (tb == null)
                return;

            // handle for events for loaded and unloaded to wire/unwire validation
            if (!tb.IsLoaded && !tb.IsInitialized)
            {
                // The handler detaches itself in Loaded, so it fires at most once per attach.
                tb.Loaded += Loaded;
                return;
            }

            // The source property is read through this class's own SourceDependencyPropertyProperty.
            // If it is not set, sourceProperty is null and nothing is pushed.
            DependencyProperty sourceProperty = GetSourceDependencyProperty(obj);
            SetValidationRulesProperties(tb, sourceProperty);

        }

        static void Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement tb = sender as FrameworkElement;
            tb.Loaded -= Loaded;

            // After the first load, Unloaded is wired so the element's state is dropped when it
            // leaves the tree.
            tb.Unloaded += new RoutedEventHandler(Unloaded);
            SetValidationRulesProperties(tb, GetSourceDependencyProperty(tb));
        }

        static void Unloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement tb = sender as FrameworkElement;
            tb.Unloaded -= new RoutedEventHandler(Unloaded);
            // This clears UniqueStringValidator's string list, not BoundingSize.
            UniqueStringValidator.SetStringList(tb, null);
        }


        /// <summary>
        /// Copies BoundingSize into the first PointCoordValidation found on the binding for
        /// sourceProperty. It does nothing if the property has no binding or the binding has no
        /// such rule.
        /// </summary>
        static void SetValidationRulesProperties(FrameworkElement tb, DependencyProperty sourceProperty)
        {
            if (tb == null || sourceProperty == null)
                return;

            BindingExpression expr = tb.GetBindingExpression(sourceProperty);

            if ((expr != null) && (expr.ParentBinding != null))
            {
                PointCoordValidation sqlRule = null;

                // lookup the PointCoordValidation
                foreach (ValidationRule vr in expr.ParentBinding.ValidationRules)
                {
                    // Only the first matching rule is updated, and any later PointCoordValidation
                    // rules keep their old size.
                    sqlRule = vr as PointCoordValidation;
                    if (sqlRule != null)
                        break;
                }

                if (sqlRule != null)
                {
                    sqlRule.BoundingSize = GetBoundingSize(tb);
                }

            }
        }

        static void Validate(TextBox tb)
        {
            BindingExpression expr = tb.GetBindingExpression(TextBox.TextProperty);
            if (expr != null)
            {
                Binding binding = expr.ParentBinding;
            }

        }

        #endregion
    }

    #endregion
}
