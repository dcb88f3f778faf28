using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Daltemex.MapBuilder {
    /// <summary>
    /// A validator service that makes sure that a string does not match any Strings inside a
    /// given list of strings.
    /// </summary>
    public sealed class UniqueStringValidator {
        /// <summary> The attached string list property.
        public static readonly DependencyProperty StringListProperty;

        /// <summary> The attached source dependency property.
        public static readonly DependencyProperty SourceDependencyPropertyProperty;

        /// <summary> Static class constructor.
        /// Don't use it in any way!</summary>
        static UniqueStringValidator() {
            // We need a Type instance to register the attached properties.
            Type ownerType = typeof(UniqueStringValidator);

            // Register the attached StringList property.
            StringListProperty =
                DependencyProperty.RegisterAttached("StringList", typeof(IEnumerable<string>), ownerType,
                new UIPropertyMetadata(null, OnAttachedPropertyChanged));

            // Register the attached SourceDependencyProperty property.
            SourceDependencyPropertyProperty =
                DependencyProperty.RegisterAttached("SourceDependencyProperty", typeof(DependencyProperty), ownerType,
                new UIPropertyMetadata(null, OnSourceDependencyPropertyChanged));
        }

        /// <summary> A getter for the attached property </summary>
        public static IEnumerable<string> GetStringList(DependencyObject obj) {
            if(obj == null) return null;
            return obj.GetValue(StringListProperty) as IEnumerable<string>;
        }

        /// <summary> A setter for the attached property </summary>
        public static void SetStringList(DependencyObject obj, IEnumerable<string> value) {
            if(obj == null) return;
            // SetCurrentValue changes the effective value without replacing a local value or
            // binding already set on the element.
            obj.SetCurrentValue(StringListProperty, value);
        }

        /// <summary> A getter for the attached property </summary>
        public static DependencyProperty GetSourceDependencyProperty(DependencyObject obj) {
            if(obj == null) return null;
            return obj.GetValue(SourceDependencyPropertyProperty) as DependencyProperty;
        }

        /// <summary> A setter for the attached property </summary>
        public static void SetSourceDependencyProperty(DependencyObject obj, DependencyProperty value) {
            if(obj == null) return;
            obj.SetCurrentValue(SourceDependencyPropertyProperty, value);
        }

        /// <summary> Gets called when the attached SourceDependencyProperty's value changes. </summary>
        private static void OnSourceDependencyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            FrameworkElement element = obj as FrameworkElement;
            DependencyProperty newProperty = e.NewValue as DependencyProperty;
            // Before the element is loaded nothing happens here. The rule is then wired by the
            // StringList handler or its Loaded hook, which both read this property at that time.
            if(newProperty != null && element != null && element.IsLoaded) {
                SetValidationRulesProperties(element, newProperty);
            }
        }

        /// <summary> Gets called when the attached StringList's value changes. </summary>
        private static void OnAttachedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            FrameworkElement element = obj as FrameworkElement;
            if(element != null) {
                // An element that is already initialized is wired immediately. Only elements not
                // yet initialized wait for Loaded.
                if(element.IsLoaded || element.IsInitialized) {
                    DependencyProperty sourceProperty = GetSourceDependencyProperty(obj);
                    SetValidationRulesProperties(element, sourceProperty);
                } else {
                    // Deferred until Loaded, which reads SourceDependencyProperty at that point.
                    element.Loaded += Loaded;
                }
            }
        }

        /// <summary> Gets called when the object is successfully loaded. </summary>
        private static void Loaded(object sender, RoutedEventArgs e) {
            FrameworkElement element = sender as FrameworkElement;
            // The handler is detached first so it runs once per subscription. Unloaded is then
            // hooked to re-arm this handler for the next load.
            element.Loaded -= Loaded;
            element.Unloaded += Unloaded;
            DependencyProperty sourceProperty = GetSourceDependencyProperty(element);
            SetValidationRulesProperties(element, sourceProperty);
        }

        /// <summary> Gets called when the UIElemnt gets unloaded. </summary>
        private static void Unloaded(object sender, RoutedEventArgs e) {
            FrameworkElement element = sender as FrameworkElement;
            element.Unloaded -= Unloaded;
            // The list is kept so that the rule is wired again with it when the element is loaded
            // again.
            element.Loaded += Loaded;
        }

        /// <summary> Sets the Attached StringList to the UniqueStringValidationRule. </summary>
        private static void SetValidationRulesProperties(FrameworkElement tb, DependencyProperty sourceProperty) {

            // Without a source property there is no binding to inspect.
            if(tb == null || sourceProperty == null) return;

            BindingExpression be = tb.GetBindingExpression(sourceProperty);

            if(be != null && be.ParentBinding != null) {
                UniqueStringValidationRule validationRule = null;
                // Only the first UniqueStringValidationRule on the binding receives the list.
                // Other rules are left untouched, and a binding without such a rule is unchanged.
                foreach(ValidationRule rule in be.ParentBinding.ValidationRules) {
                    validationRule = rule as UniqueStringValidationRule;
                    if(validationRule != null) break;
                }

                if(validationRule != null) {
                    // Set the StringList property of the ValidationRule.
                    validationRule.ExistingNames = UniqueStringValidator.GetStringList(tb);
                }
            }
        }
    }
}
