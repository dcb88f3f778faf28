using System;using System.Reflection;using QuaneniaSoftware.Windows;using QuaneniaSoftware.Windows.Themes;namespace QuaneniaSoftware.Windows.Controls.Editors.Themes
{/// <summary>Represents the XAML dictionary for the Editors assembly Aero theme.</summary>
public sealed class EditorsAeroNormalColorDictionary:EditorsCommonDictionary{/// <summary>Contains the singleton instance of the dictionary.</summary>
private static EditorsAeroNormalColorDictionary InstanceField;
/// <summary>Gets the singleton instance of the dictionary.</summary>
public static EditorsAeroNormalColorDictionary Instance{get{if(EditorsAeroNormalColorDictionary.InstanceField==null)EditorsAeroNormalColorDictionary.InstanceField=new EditorsAeroNormalColorDictionary();return EditorsAeroNormalColorDictionary.InstanceField;}}

/// <summary>Gets the URI of the themed resource location.</summary>
public override Uri LocationUri{get{return ThemedResourceDictionary.GetLocationUri(Assembly.GetExecutingAssembly(),@"/QuaneniaSoftware.Editors.Wpf30;component/QuaneniaSoftware.Windows.Controls.Editors.Themes/v2.0/EditorsAeroNormalColorDictionary.xaml");}}

/// <summary>Gets the name of the associated theme.</summary>
/// <returns>A <see cref="T:System.String" /> that contains the name of the associated theme.</returns>
public override string Theme{get{return CommonThemeName.AeroNormalColor.ToString();}}}}
