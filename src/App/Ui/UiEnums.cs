namespace App.Ui
{
    public enum ThemeColor
    {
        WHITE,
        BLACK,
        LINK,
    }

    /// <summary>
    /// Sets the direction in which reader pages move.
    /// </summary>
    public enum ScrollDirection
    {
        Horizontal,
        Vertical,
        // The paged mode under the names the EPUB reader (Rows) and the PDF reader (Book) use.
        Rows = Horizontal,
        Book = Horizontal,
    }

    public enum ReadingTheme
    {
        normal,
        sepia,
        night,
        dark,
    }

    /// <summary>
    /// Lists the states a download can be in, including pause, recovery and failure.
    /// </summary>
    public enum DownloadState
    {
        STARTING,
        RUNNING,
        PAUSED,
        CANCELED,
        COMPLETED,
        RECOVERING,
        FAILED,
        SUCCEEDED,
        NotDownloaded,
    }

    public enum FitMode
    {
        fit_auto,
        fit_width,
        fit_height,
        auto = fit_auto,
    }

    /// <summary>
    /// The Windows theme the program follows.
    /// </summary>
    public enum ProcessState
    {
        Unknown,
        None,
        Light,
        Dark,
        HighContrast,
    }

    /// <summary>
    /// What the web page opened from the login page is for.
    /// </summary>
    public enum PageMode
    {
        Register,
        PasswordReset,
    }
}
