/*
 * Joins the predicates of the held conditions with AND, in collection order, for example [A] = 1
 * AND [B] IS NULL.
 */
namespace ComponentArt.Win.UI.Input
{
    public class ComboBoxDataConditionCollection : System.Collections.ObjectModel.Collection<ComboBoxDataCondition>
    {
        public bool IsEmpty
        {
            get { return this.Items.Count == 0; }
        }
        public string ToSqlString()
        {
            // When there are no conditions, the text 1 is returned instead of an empty string.
            if (!this.IsEmpty)
            {
                string sqlStr = "";
                for (int i = 0; i < this.Items.Count; i++)
                {
                    if (i > 0)
                        sqlStr += " AND ";
                    sqlStr += this.Items[i].ToSqlString();
                }
                return sqlStr;
            }
            else
                return "1";
        }
    }
}
