/*
 * Observable list of hashed pair wrappers. AddRange adds the items one at a time, so observers get
 * one change notification per wrapper.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daltemex.Moxie.LogServer.Flattening.Serialization.SHA256
{
	public class SHA256HashingContentLogKeyValuePairWrapperCollection : ObservableCollection<SHA256HashingContentLogKeyValuePairWrapper>
	{
		public void AddRange(IEnumerable<SHA256HashingContentLogKeyValuePairWrapper> wrappers)
		{
			if (wrappers == null)
			{
				throw new ArgumentNullException("wrappers");
			}
			// The sequence is enumerated once, and each element is added as is.
			foreach (var wrapper in wrappers)
			{
				Add(wrapper);
			}
		}
		public SHA256HashingContentLogKeyValuePairWrapperCollection()
		{
		}
	}
}
