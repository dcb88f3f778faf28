/*
 * Wraps a new AsyncReader COM object as a filter named File Async Reader.
 */
using Daltemex.Media.DirectShow.Internal;

namespace Daltemex.Media.DirectShow
{
	public sealed class FileAsyncReaderFilter : Filter
	{
		public FileAsyncReaderFilter() : base(new AsyncReader() as IBaseFilter, "File Async Reader") { }
	}
}
