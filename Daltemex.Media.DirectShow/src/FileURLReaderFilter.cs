/*
 * Wraps a new URLReader COM object as a filter named File URL Reader.
 */
using Daltemex.Media.DirectShow.Internal;

namespace Daltemex.Media.DirectShow
{
	public sealed class FileURLReaderFilter : Filter
	{
		public FileURLReaderFilter() : base(new URLReader() as IBaseFilter, "File URL Reader") { }
	}
}
