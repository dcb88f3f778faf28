/*
 * Declares an internal class whose only member is an empty constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Presentation.Controls.Dialogs.Web
{
    internal class EncryptDecryptConverter
    {
      public EncryptDecryptConverter()
      { 

      }
    }
}
