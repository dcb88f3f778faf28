/*
 * View-model contracts paired with the view interfaces: each holds its view, an OK command and the
 * selection it gathers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using Daltemex.Tasks.Common;

namespace Daltemex.PlayerView.Common
{
    public interface ISelectPlayerViewModel
    {
        ICommand OKCommand { get; }

        ISelectPlayerView View { get; }

        IEnumerable Players { get; }

        /// <summary>
        /// SelectPlayerViewModel enables OKCommand only while this is non-null.
        /// </summary>
        PlayerFolder SelectedPlayer { get; set; }
    }

    public interface ITaskSelectionViewModel
    {
        ICommand OKCommand { get; }

        ITaskSelectionView View { get; }

        List<PlayerFolder> SelectedPlayers { get; }

        List<ScriptTask> Tasks { get; set; }

        List<TaskInfo> SelectedTasks { get; }
    }
}
