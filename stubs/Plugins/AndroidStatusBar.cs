// Stand-in for the Android status bar plug-in: the style and dimming of the phone's status bar.
public static class AndroidStatusBar
{
    public enum States { Unknown, Visible, VisibleOverContent, TranslucentOverContent, Hidden }

    public static States statusBarState { get; set; } = States.Visible;
    public static bool dimmed { get; set; }
}
