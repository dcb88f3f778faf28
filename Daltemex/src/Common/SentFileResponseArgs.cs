/*
 * Carries a sent file's response GUID, item name and item GUID; the constructor takes the response
 * GUID first.
 */
using System;

namespace Daltemex.Common
{
		public class SentFileResponseArgs
		{
				public String ItemName { get; set; }
				public String ItemGuid { get; set; }
				public String ResponseGuid { get; set; }

				public SentFileResponseArgs(String responseGuid, String itemName, String itemGuid)
				{
					ResponseGuid = responseGuid;
					ItemName = itemName;
					ItemGuid = itemGuid;
				}

		}
}
