namespace Holders
{
    /// <summary>
    /// A view of the stage that pages through channels, tabs and pages; ChannelSync passes the
    /// surfaces' view actions on to the one it shows (currentView).
    /// </summary>
    internal interface ControllerView
    {
        void SelectPrevCanal();

        void SelectNextCanal();

        void SelectPrevTab();

        void SelectNextTab();

        void SelectPrevPage();

        void SelectNextPage();
    }
}
