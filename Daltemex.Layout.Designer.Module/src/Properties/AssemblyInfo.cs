using System.Runtime.CompilerServices;

// The tests reach the property dialog's validation rules (PropertyValidationFactory is internal).
[assembly: InternalsVisibleTo("Daltemex.Layout.Designer.Module.Tests")]
