using System;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

#region General

[assembly: System.Reflection.AssemblyTitle("Quanenia Editors: WPF MaskedTextBox")]

#endregion

#region Versioning

[assembly: System.Reflection.AssemblyDescription("Quanenia Editors: WPF MaskedTextBox")]
[assembly: System.Reflection.AssemblyConfiguration("")]
[assembly: System.Reflection.AssemblyVersion("9.2.515.0")]
[assembly: System.Reflection.AssemblyFileVersion("9.2.515.0")]

#endregion

#region Copyright

[assembly: System.Reflection.AssemblyProduct("Quanenia Editors: WPF MaskedTextBox")]
[assembly: System.Reflection.AssemblyCompany("Quanenia Software LLC")]
[assembly: System.Reflection.AssemblyCopyright("Copyright © 2009-2015 Quanenia Software LLC")]
[assembly: System.Reflection.AssemblyTrademark("")]
[assembly: System.CLSCompliant(true)]
[assembly: System.Runtime.InteropServices.ComVisible(false)]

#endregion
