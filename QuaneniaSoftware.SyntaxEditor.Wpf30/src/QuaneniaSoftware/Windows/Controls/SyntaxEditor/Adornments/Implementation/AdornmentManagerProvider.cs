#region Imports

using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;

#endregion

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation {
	/// <summary>
	/// Represents a provider of a <see cref="IAdornmentManager"/> implementation.
	/// </summary>
	/// <typeparam name="TManager">The type of <see cref="IAdornmentManager"/> to provide.</typeparam>
	public class AdornmentManagerProvider<TManager> : IAdornmentManagerProvider 
		where TManager : IAdornmentManager {

		private object singletonKey;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AdornmentManagerProvider&lt;TManager&gt;"/> class.
		/// </summary>
		/// <exception cref="ArgumentException">
		/// A public constructor that accepts an <see cref="ITextView"/> instance as the only parameter could not be found.
		/// <p>-or-</p>
		/// <p>An error occurred loading the <see cref="IAdornmentManager"/> implementation.</p>
		/// </exception>
		public AdornmentManagerProvider() : this(null) {
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AdornmentManagerProvider&lt;TManager&gt;"/> class.
		/// </summary>
		/// <param name="singletonKey">The singleton key.</param>
		/// <exception cref="ArgumentException">
		/// A public constructor that accepts an <see cref="ITextView"/> instance as the only parameter could not be found.
		/// <p>-or-</p>
		/// <p>An error occurred loading the <see cref="IAdornmentManager"/> implementation.</p>
		/// </exception>
		public AdornmentManagerProvider(object singletonKey) {
			this.singletonKey = singletonKey;
			
			// Ensure the adornment manager has a public constructor that accepts one parameter of type ITextView
			int matchingConstructorCount = 0;
			try {
				System.Reflection.ConstructorInfo[] constructorInfoCollection = typeof(TManager).GetConstructors(BindingFlags.Public | BindingFlags.Instance);
				if (constructorInfoCollection != null) {
					foreach (System.Reflection.ConstructorInfo constructorInfo in constructorInfoCollection) {
						System.Reflection.ParameterInfo[] parameterInfoCollection = constructorInfo.GetParameters();
						if (parameterInfoCollection != null) {
							if (parameterInfoCollection.Length == 1) {
								if (typeof(ITextView).IsAssignableFrom(parameterInfoCollection[0].ParameterType)) {
									matchingConstructorCount++;
								}
							}
						}
					}
				}
			}
			catch (Exception ex) {
				throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, QuaneniaSoftware.Products.SyntaxEditor.SR.GetString(QuaneniaSoftware.Products.SyntaxEditor.SRName.ExAdornmentManagerConstructorUnableToLoad), typeof(TManager).FullName), ex);
			}
			if (matchingConstructorCount == 0) throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, QuaneniaSoftware.Products.SyntaxEditor.SR.GetString(QuaneniaSoftware.Products.SyntaxEditor.SRName.ExAdornmentManagerConstructorNotFound), typeof(TManager).FullName));
		}

		/// <summary>
		/// Gets the <see cref="IAdornmentManager"/> for the specified view.
		/// </summary>
		/// <param name="view">The view.</param>
		/// <returns>The <see cref="IAdornmentManager"/> for the specified view.</returns>
		public IAdornmentManager GetAdornmentManager(ITextView view) {
			if (view == null) return null;
			
			System.Reflection.ConstructorInfo[] constructorInfoCollection = typeof(TManager).GetConstructors(BindingFlags.Public | BindingFlags.Instance);
			if (constructorInfoCollection != null) {
				foreach (System.Reflection.ConstructorInfo constructorInfo in constructorInfoCollection) {
					System.Reflection.ParameterInfo[] parameterInfoCollection = constructorInfo.GetParameters();
					if (parameterInfoCollection != null) {
						if (parameterInfoCollection.Length == 1) {
							if (parameterInfoCollection[0].ParameterType.IsAssignableFrom(view.GetType())) {
								if (this.singletonKey != null) {
									// Load the manager using a singleton pattern based on the singleton key
									System.Reflection.ConstructorInfo matchingConstructorInfo = constructorInfo;
									return view.Properties.GetOrCreateSingleton<IAdornmentManager>(this.singletonKey, delegate() {
										return matchingConstructorInfo.Invoke(new object[] { view }) as IAdornmentManager;
									});
								}
								else
									return constructorInfo.Invoke(new object[] { view }) as IAdornmentManager;
							}
						}
					}
				}
			}
			return null;
		}
	}
}
