namespace SiegeCastles
{
    public enum UIState
    {
        NoRestrictions = 0,
        PanelOrPanelsOpened = 1,

        // Other names for "no panel open": UIMasterController.GetUIState returns only the two values above.
        Clear = NoRestrictions,
        Hidden = NoRestrictions,
        KingdomScreenFront = NoRestrictions,
    }
}
