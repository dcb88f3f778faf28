namespace Daltemex.Presentation.Controls
{
	public partial class DialogManager
	{
		/// <summary>What sets the properties the dialogs edit (the designer that opens them).</summary>
		public IPropertyManager PropertyManager { get; set; }

		/// <summary>What keeps the effects the effect dialogs edit (the designer that opens them).</summary>
		public IEffectManager EffectManager { get; set; }
	}
}
