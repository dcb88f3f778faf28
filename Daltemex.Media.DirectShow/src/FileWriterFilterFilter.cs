/*
 * Wraps a new FileWriter COM object as a filter named File Writer.
 */
using Daltemex.Media.DirectShow.Internal;

namespace Daltemex.Media.DirectShow
{
	public sealed class FileWriterFilterFilter : Filter
	{
		public FileWriterFilterFilter() : base(new FileWriter() as IBaseFilter, "File Writer") { }
	}
}
