// Added for the build: lets the test project reach the internal mask rules (MaskedInputValidation).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ComponentArt.Win.UI.Input.Tests")]
