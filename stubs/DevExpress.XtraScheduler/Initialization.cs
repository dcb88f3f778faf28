// Stand-in for the DevExpress scheduler's initialization brackets as part 058's designer code calls them: it sets up the
// scheduler control, its storage and the editors' settings between BeginInit and EndInit. These stand-ins apply each
// setting at once, so there is nothing to defer and both calls do nothing. Written from that caller.
using System.ComponentModel;

namespace DevExpress.XtraScheduler
{
    public partial class SchedulerControl : ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public partial class SchedulerStorage : ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public partial class RepositoryItem : ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
