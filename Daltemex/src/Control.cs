/*
 * Two plain property bags: a request naming an item by guid and data type with 64-bit checksums of
 * its name, value list, child list, metadata and value, and a response naming the item with a Same
 * flag and a response guid. Both carry machine and queue strings.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Collections;
 
namespace Daltemex
{
	public class IsLatestArgs
	{
		public string Machine { set; get; }
		public string Queue { set; get; }
		public BackboneFolderItem DataType { set; get; }
		public string ItemGuid { set; get; }
		public ulong CrcName { set; get; }
		public ulong CrcValueList { set; get; }
		public ulong CrcChildList { set; get; }
		public ulong CrcSystemMetaData { set; get; }
		public ulong CrcUserMetaData {set; get;}
		public ulong CrcValue { set; get; }
	}

	public class IsLatestResponseArgs
	{
		public string Machine { set; get; }
		public string Queue { set; get; }
		public string ItemGuid { set; get; }
		public bool Same { set; get; }
		public string ResponseGuid { set; get; }
	}
}
