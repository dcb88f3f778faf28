/*
 * Implemented by objects that DataPipeNotify calls when a watched cell receives data.
 */
namespace Daltemex.Communication.DataPipe
{
	public interface IDataPipeLinkable
	{
		void DataUpdate(object sender, DataPipeCellEventArgs e);
	}
}
