using System;using System.Reflection;using QuaneniaSoftware.Windows;using QuaneniaSoftware.Windows.Themes;namespace QuaneniaSoftware.Windows.Controls.Editors.Themes
{/// <summary>Represents the XAML dictionary for the Editors assembly Classic theme.</summary>
public sealed class EditorsClassicDictionary:EditorsCommonDictionary{/// <summary>Contains the singleton instance of the dictionary.</summary>
private static EditorsClassicDictionary InstanceField;
/// <summary>Gets the singleton instance of the dictionary.</summary>
public static EditorsClassicDictionary Instance{get{if(EditorsClassicDictionary.InstanceField==null)EditorsClassicDictionary.InstanceField=new EditorsClassicDictionary();return EditorsClassicDictionary.InstanceField;}}

/// <summary>Gets the URI of the themed resource location.</summary>
public override Uri LocationUri{get{return ThemedResourceDictionary.GetLocationUri(Assembly.GetExecutingAssembly(),@"/QuaneniaSoftware.Editors.Wpf30;component/QuaneniaSoftware.Windows.Controls.Editors.Themes/v2.0/EditorsClassicDictionary.xaml");}}

/// <summary>Gets the name of the associated theme.</summary>
/// <returns>A <see cref="T:System.String" /> that contains the name of the associated theme.</returns>
public override string Theme{get{return CommonThemeName.Classic.ToString();}}}}
