/*
 * An observable list of DataServerListItem whose add and remove notifications let bound WPF lists
 * refresh.
 */
using System.Collections.ObjectModel;
using Daltemex.Data;

using Daltemex.Common.Logging;
using Daltemex.Common.Utilities;
using Daltemex.Data.Utilities;

namespace Daltemex.Controls.Dialogs
{
   public class DataServerItemCollection : ObservableCollection<DataServerListItem>
   {
      public DataServerItemCollection()
      {
      }
   }
}
