namespace UI.Interfaces
{
    /// <summary>
    /// Common support UI.
    /// </summary>
    public interface ISupportTheme
    {
        /// <summary>
        /// Support e-mail address.
        /// </summary>
        string SupportEmail { get; }
        /// <summary>
        /// Subject used in support e-mails.
        /// </summary>
        string SupportEmailSubject { get; }
    }
}
