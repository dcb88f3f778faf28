namespace Daltemex.SystemManager
{
    /// <summary>A saved system view (the grid of applications): its file and data item extension.</summary>
    public static class SystemView
    {
        public const string Extension = "systemview";
    }

    /// <summary>A saved player-id view: its file and data item extension.</summary>
    public static class PlayerIDView
    {
        public const string Extension = "playeridview";
    }
}
