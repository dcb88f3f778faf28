// Stand-in for the vendor's hidden-string decoder (Module.a). It decodes nothing: it hands back the text it is given.

/// <summary>Stands in for the string decoder that the vendor's assemblies call.</summary>
public static class Module {

	/// <summary>Returns <paramref name="text"/> as it is; <paramref name="key"/> is not used.</summary>
	public static string a(string text, int key) {
		return text;
	}

	/// <summary>Returns <paramref name="text"/> as it is; <paramref name="key"/> is not used.</summary>
	public static string Cursors(string text, int key) {
		return text;
	}
}
