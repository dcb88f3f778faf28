using System;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

#region DispatcherHelper

/// <summary>
/// Provides generic invoking and beginning invoking operations and other shared helper operations.
/// </summary>
internal static class DispatcherHelper {
	
	// Properties

	/// <summary>
	/// Gets the long timeout, in milliseconds.
	/// </summary>
	public static int LongTimeoutMs {
		get { return 500; }
	}

	/// <summary>
	/// Gets the short timeout, in milliseconds.
	/// </summary>
	public static int ShortTimeoutMs {
		get { return 120; }
	}

	// Methods

	/// <summary>
	/// Executes the specified delegate asynchronously on the dispatcher to which this object is bound.
	/// </summary>
	/// <param name="target">The <see cref="DependencyObject"/> to manipulate.</param>
	/// <param name="method">A delegate to a method that takes one argument, which is pushed onto the dispatcher event queue.</param>
	/// <param name="state">Arguments to pass to the specified delegate.</param>
	/// <exception cref="ArgumentNullException">
	///		<para><paramref name="target"/> is a null reference (Nothing in Visual Basic).</para>
	///		<para>-or-</para>
	///		<para><paramref name="method"/> is a null reference (Nothing in Visual Basic).</para>
	/// </exception>
	/// <remarks>
	/// The specified method is invoked asynchronously at the default priority.
	/// 
	/// This overload is useful for updating UI from a worker thread.
	/// </remarks>
	public static void BeginInvoke<TState>(DependencyObject target, Action<TState> method, TState state) {
		if (target == null) throw new ArgumentNullException("target");
		if (method == null) throw new ArgumentNullException("method");
		
		target.Dispatcher.BeginInvoke(DispatcherPriority.Normal, method, state);
	}

	/// <summary>
	/// Executes the specified delegate synchronously on the dispatcher to which this object is bound.
	/// </summary>
	/// <param name="target">The <see cref="DependencyObject"/> to manipulate.</param>
	/// <param name="method">A delegate to a method that takes one argument, which is pushed onto the dispatcher event queue.</param>
	/// <param name="state">Arguments to pass to the specified delegate.</param>
	/// <exception cref="ArgumentNullException">
	///		<para><paramref name="target"/> is a null reference (Nothing in Visual Basic).</para>
	///		<para>-or-</para>
	///		<para><paramref name="method"/> is a null reference (Nothing in Visual Basic).</para>
	/// </exception>
	public static void InvokeOnDispatcher<TState>(DependencyObject target, Action<TState> method, TState state) {
		if (target == null) throw new ArgumentNullException("target");
		if (method == null) throw new ArgumentNullException("method");

		if (target.CheckAccess())
			method(state);
		else
			target.Dispatcher.Invoke(DispatcherPriority.Normal, method, state);
	}

	/// <summary>
	/// Creates a binding to the specified source.
	/// </summary>
	/// <param name="source">The binding source.</param>
	/// <param name="path">The path, either a string or a property path parameter.</param>
	/// <param name="mode">The binding mode.</param>
	/// <param name="converter">The value converter.</param>
	/// <returns>The <see cref="Binding"/> that was created.</returns>
	public static Binding CreateBinding(object source, object path, BindingMode mode, IValueConverter converter) {
		Binding binding;
		string pathText = path as string;
		if (pathText != null)
			binding = new Binding(pathText);
		else {
			binding = new Binding();
			if (path != null)
				binding.Path = new PropertyPath(path);
		}

		binding.Source = source;
		binding.Mode = mode;
		binding.Converter = converter;
		return binding;
	}

	/// <summary>
	/// Creates a frozen solid brush for the specified color.
	/// </summary>
	/// <param name="color">The color.</param>
	/// <returns>The frozen <see cref="SolidColorBrush"/>, or <c>null</c> if no color is specified.</returns>
	public static SolidColorBrush CreateSolidBrush(Color? color) {
		if (!color.HasValue)
			return null;

		SolidColorBrush brush = new SolidColorBrush(color.Value);
		brush.Freeze();
		return brush;
	}

	/// <summary>
	/// Returns all the items in the array that match the predicate.
	/// </summary>
	public static T[] FindAll<T>(T[] array, Predicate<T> match) {
		return Array.FindAll<T>(array, match);
	}

	/// <summary>
	/// Returns the assemblies loaded in the current application domain.
	/// </summary>
	public static Assembly[] GetLoadedAssemblies() {
		return AppDomain.CurrentDomain.GetAssemblies();
	}

	/// <summary>
	/// Returns the values of the specified enumeration type.
	/// </summary>
	public static Array GetEnumValues(Type enumType) {
		return Enum.GetValues(enumType);
	}

	/// <summary>
	/// Resolves a type from an assembly-qualified type name.
	/// </summary>
	/// <param name="typeName">The type name, followed by a comma and the assembly name.</param>
	/// <returns>The resolved <see cref="Type"/>, or <c>null</c> if none could be resolved.</returns>
	public static Type ResolveType(string typeName) {
		int commaIndex = typeName.IndexOf(',');
		if (commaIndex == -1)
			return null;

		string shortTypeName = typeName.Substring(0, commaIndex).Trim();
		string assemblyName = typeName.Substring(commaIndex + 1).Trim();
		if (assemblyName.IndexOf(',') == -1)
			assemblyName += "";

		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
			if (assembly.FullName.StartsWith(assemblyName, StringComparison.OrdinalIgnoreCase))
				return assembly.GetType(shortTypeName, false, true);
		}

		return Type.GetType(typeName, false, true);
	}

	/// <summary>
	/// Returns the intersection of two rectangles.
	/// </summary>
	public static Rect IntersectRects(Rect rect1, Rect rect2) {
		return Rect.Intersect(rect1, rect2);
	}

	/// <summary>
	/// Indicates whether keyboard focus is within the specified element.
	/// </summary>
	/// <param name="element">The element to examine.</param>
	/// <returns><c>true</c> if keyboard focus is within the element; otherwise, <c>false</c>.</returns>
	public static bool IsFocusWithin(UIElement element) {
		if (element == null) throw new ArgumentNullException("");
		return element.IsKeyboardFocusWithin;
	}

	/// <summary>
	/// Returns a transform from a visual to its ancestor.
	/// </summary>
	public static GeneralTransform GetTransformToAncestor(Visual visual, Visual ancestor) {
		return visual.TransformToAncestor(ancestor);
	}

	/// <summary>
	/// Returns a transform from a visual to its descendant.
	/// </summary>
	public static GeneralTransform GetTransformToDescendant(Visual visual, Visual descendant) {
		return visual.TransformToDescendant(descendant);
	}

	/// <summary>
	/// Returns the number of lines to scroll per mouse wheel notch.
	/// </summary>
	public static int GetWheelScrollLines() {
		return SystemParameters.WheelScrollLines;
	}
}

#endregion

#region ReadOnlyPropertyRegistrar

/// <summary>
/// Provides registration of read-only dependency properties.
/// </summary>
internal static class ReadOnlyPropertyRegistrar {

	/// <summary>
	/// Registers a read-only dependency property.
	/// </summary>
	public static DependencyPropertyKey RegisterReadOnlyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata) {
		return DependencyProperty.RegisterReadOnly(name, propertyType, ownerType, metadata);
	}
}

#endregion
