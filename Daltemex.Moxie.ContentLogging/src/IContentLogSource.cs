/*
 * Describes where a log came from, with change notification; ContentLogSourceValidator requires
 * every field except Forest and Domain to be non-blank.
 */
namespace Daltemex.Moxie.ContentLogging
{
	using System.ComponentModel;

	public interface IContentLogSource : INotifyPropertyChanged
	{
        string Forest { get; set; }
        string Domain { get; set; }
		string ComputerName { get; set; }
		string UserName { get; set; }
		string ApplicationName { get; set; }
		string ApplicationInstanceName { get; set; }
    }
}
