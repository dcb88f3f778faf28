/*
 * Read-only tooltip record with an id, header and description that only the constructor sets. A
 * default value has id 0 and null strings.
 */
namespace Daltemex.Presentation.Design
{
   struct ToolTipInfo
   {
      private int _Id;
      public int Id
      {
         get { return _Id; }
      }

      private string _Header;
      public string Header
      {
         get { return _Header; }
      }

      private string _Description;
      public string Description
      {
         get { return _Description; }
      }

      public ToolTipInfo(string header, string description, int id)
      {
         _Id = id;
         _Header = header;
         _Description = description;
      }
   }
}
